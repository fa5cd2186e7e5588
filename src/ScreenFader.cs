using System;
using UnityEngine;
using ZenvaVio;

/// <summary>
/// Fades a full-screen widget's color in real time (it runs while the game is frozen), then
/// runs onFinishFading.
/// </summary>
public class ScreenFader : SingletonBehaviour<ScreenFader>
{
	[SerializeField] private UIWidget m_widget = null;

	public Action onFinishFading;

	private Color m_from;
	private Color m_to;
	private float m_duration;
	private float m_startTime;
	private bool m_fading;

	public void Fade(Color _from, Color _to, float _time)
	{
		m_from = _from;
		m_to = _to;
		m_duration = _time;
		m_startTime = Time.realtimeSinceStartup;
		m_fading = true;
		SetColor(_from);
	}

	void Update()
	{
		if (!m_fading) { return; }

		float t = m_duration > 0f ? Mathf.Clamp01((Time.realtimeSinceStartup - m_startTime) / m_duration) : 1f;
		SetColor(Color.Lerp(m_from, m_to, t));
		if (t < 1f) { return; }

		m_fading = false;
		if (null != onFinishFading) { onFinishFading(); }
	}

	private void SetColor(Color _color)
	{
		if (null != m_widget) { m_widget.color = _color; }
	}
}
