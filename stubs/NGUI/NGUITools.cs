// Replaces NGUI's NGUITools, UICamera and UIRoot (NGUI is a paid UI library that can't be had).
using System;
using UnityEngine;

public static class NGUITools
{
	public static bool GetActive(Behaviour _mb)
	{
		return null != _mb && _mb.enabled && _mb.gameObject.activeInHierarchy;
	}

	public static bool GetActive(GameObject _go)
	{
		return null != _go && _go.activeInHierarchy;
	}

	/// <summary>
	/// The first T on the object or above it.
	/// </summary>
	public static T FindInParents<T>(Transform _trans) where T : Component
	{
		for (Transform t = _trans; null != t; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (null != comp) { return comp; }
		}
		return null;
	}

	public static T AddMissingComponent<T>(GameObject _go) where T : Component
	{
		T comp = _go.GetComponent<T>();
		return null != comp ? comp : _go.AddComponent<T>();
	}
}

/// <summary>
/// The UI's event camera. Nothing is ray cast here: lastHit is where the host says the last touch
/// landed, and the screen's size never changes, so onScreenResize is never raised.
/// </summary>
public class UICamera : MonoBehaviour
{
	public struct Hit { public Vector3 point; }

	public static Hit lastHit;
	public static Action onScreenResize;
}

/// <summary>
/// The top of a UI: scales it so that manualHeight units span the screen's height (2 world units).
/// </summary>
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	protected virtual void Start()
	{
		float s = 2f / manualHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}
