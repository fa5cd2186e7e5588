// Replaces NGUI's tweens (NGUI is a paid UI library that can't be had): UITweener runs a factor
// from 0 to 1 (or back) over its duration; the Tween classes apply it to a widget or transform.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float m_factor = 0f;
	private float m_amountPerDelta = 1000f;
	private float m_duration = 0f;

	/// <summary>
	/// Factor change per second, negative when playing in reverse.
	/// </summary>
	private float amountPerDelta
	{
		get
		{
			if (m_duration != duration)
			{
				m_duration = duration;
				m_amountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(m_amountPerDelta);
			}
			return m_amountPerDelta;
		}
	}

	public AnimationOrTween.Direction direction
	{
		get { return amountPerDelta < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; }
	}

	/// <summary>
	/// Advances in real time. At the end the tween disables itself and
	/// runs onFinished: delegates added while they run wait for the next end, one-shots are dropped.
	/// </summary>
	protected virtual void Update()
	{
		m_factor += amountPerDelta * Time.unscaledDeltaTime;

		if (duration == 0f || (m_amountPerDelta > 0f ? m_factor >= 1f : m_factor <= 0f))
		{
			m_factor = Mathf.Clamp01(m_factor);
			Sample(m_factor, true);
			enabled = false;

			List<EventDelegate> finished = onFinished;
			onFinished = new List<EventDelegate>();
			EventDelegate.Execute(finished);
			foreach (EventDelegate del in finished)
			{
				if (null != del && !del.oneShot) { EventDelegate.Add(onFinished, del); }
			}
		}
		else
		{
			Sample(m_factor, false);
		}
	}

	public void Sample(float _factor, bool _isFinished)
	{
		OnUpdate(Mathf.Clamp01(_factor), _isFinished);
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	private void Play(bool _forward)
	{
		m_amountPerDelta = Mathf.Abs(amountPerDelta) * (_forward ? 1f : -1f);
		enabled = true;
	}

	/// <summary>
	/// Back to the start of the current direction, and applied.
	/// </summary>
	public void ResetToBeginning()
	{
		m_factor = amountPerDelta < 0f ? 1f : 0f;
		Sample(m_factor, false);
	}

	protected abstract void OnUpdate(float _factor, bool _isFinished);

	/// <summary>
	/// Starts the object's tween of type T (added if missing) forward from the beginning.
	/// </summary>
	public static T Begin<T>(GameObject _go, float _duration) where T : UITweener
	{
		T comp = NGUITools.AddMissingComponent<T>(_go);
		comp.duration = _duration;
		comp.m_factor = 0f;
		comp.m_amountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.enabled = true;
		return comp;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>
	/// The widget's colour.
	/// </summary>
	public Color value
	{
		set { UIWidget w = GetComponent<UIWidget>(); if (null != w) { w.color = value; } }
	}

	protected override void OnUpdate(float _factor, bool _isFinished)
	{
		value = Color.Lerp(from, to, _factor);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	/// <summary>
	/// The widget's alpha.
	/// </summary>
	public float value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return null != w ? w.color.a : 1f; }
		set { UIWidget w = GetComponent<UIWidget>(); if (null != w) { w.color = new Color(w.color.r, w.color.g, w.color.b, value); } }
	}

	protected override void OnUpdate(float _factor, bool _isFinished)
	{
		value = Mathf.Lerp(from, to, _factor);
	}

	/// <summary>
	/// Fades the widget from its current alpha to _alpha.
	/// </summary>
	public static TweenAlpha Begin(GameObject _go, float _duration, float _alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(_go, _duration);
		comp.from = comp.value;
		comp.to = _alpha;
		if (_duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.zero;

	protected override void OnUpdate(float _factor, bool _isFinished)
	{
		transform.localPosition = Vector3.Lerp(from, to, _factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float _factor, bool _isFinished)
	{
		transform.localScale = Vector3.Lerp(from, to, _factor);
	}
}
