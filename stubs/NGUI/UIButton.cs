// Replaces NGUI's UIButton, UIProgressBar and UISlider (NGUI is a paid UI library that can't be
// had): a click runs the button's delegates while it is enabled; a bar's value change runs its own.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] private bool m_isEnabled = true;
	[SerializeField] private Color m_defaultColor = Color.white;
	private bool m_colorTaken = false;

	/// <summary>
	/// The colour the button's own widget had.
	/// </summary>
	public Color defaultColor
	{
		get { TakeColor(); return m_defaultColor; }
	}

	/// <summary>
	/// A disabled button ignores clicks and tints its widget with disabledColor.
	/// </summary>
	public bool isEnabled
	{
		get { return enabled && m_isEnabled; }
		set
		{
			if (m_isEnabled == value) { return; }
			TakeColor();
			m_isEnabled = value;
			UIWidget w = GetComponent<UIWidget>();
			if (null != w) { w.color = value ? m_defaultColor : disabledColor; }
		}
	}

	private void TakeColor()
	{
		if (m_colorTaken) { return; }
		m_colorTaken = true;
		UIWidget w = GetComponent<UIWidget>();
		if (null != w && m_isEnabled) { m_defaultColor = w.color; }
	}

	protected virtual void OnClick()
	{
		if (isEnabled) { EventDelegate.Execute(onClick); }
	}
}

public class UIProgressBar : MonoBehaviour
{
	public UIWidget backgroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private float m_value = 1f;

	/// <summary>
	/// 0 to 1; a change runs onChange while the bar is enabled and active.
	/// </summary>
	public float value
	{
		get { return m_value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (m_value == v) { return; }
			m_value = v;
			if (NGUITools.GetActive(this)) { EventDelegate.Execute(onChange); }
		}
	}
}

public class UISlider : UIProgressBar
{
}
