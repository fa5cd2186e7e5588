// Replaces NGUI's UIPanel, UIScrollView and UIDragScrollView (NGUI is a paid UI library that can't
// be had): a clip region and a vertical scroll view that moves its content within it.
using UnityEngine;

public class UIPanel : UIRect
{
	/// <summary>
	/// Clip region in the panel's space: centre x, y and size z, w; a zero size clips nothing.
	/// </summary>
	public Vector4 baseClipRegion = Vector4.zero;
	public Vector2 clipOffset = Vector2.zero;

	/// <summary>
	/// The clip region moved by clipOffset, or the screen when nothing is clipped.
	/// </summary>
	public override Vector4 localRect
	{
		get
		{
			Vector4 c = baseClipRegion;
			if (c.z <= 0f || c.w <= 0f) { return new Vector4(-Screen.width * 0.5f, -Screen.height * 0.5f, Screen.width * 0.5f, Screen.height * 0.5f); }
			float x = c.x + clipOffset.x, y = c.y + clipOffset.y;
			return new Vector4(x - c.z * 0.5f, y - c.w * 0.5f, x + c.z * 0.5f, y + c.w * 0.5f);
		}
	}

	protected override void OnAnchor(float _left, float _bottom, float _right, float _top, bool _horizontal, bool _vertical)
	{
		Vector3 pos = cachedTransform.localPosition;
		if (_horizontal)
		{
			baseClipRegion.x = (_left + _right) * 0.5f - pos.x - clipOffset.x;
			baseClipRegion.z = _right - _left;
		}
		if (_vertical)
		{
			baseClipRegion.y = (_bottom + _top) * 0.5f - pos.y - clipOffset.y;
			baseClipRegion.w = _top - _bottom;
		}
	}
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	private UIPanel m_panel;

	public UIPanel panel { get { if (null == m_panel) { m_panel = GetComponent<UIPanel>(); } return m_panel; } }

	/// <summary>
	/// Scrolls so that the top of the content is at the top of the clip region.
	/// </summary>
	public void ResetPosition()
	{
		Vector4 b;
		if (GetContentRect(out b)) { MoveRelative(new Vector3(0f, panel.localRect.w - b.w, 0f)); }
	}

	/// <summary>
	/// Moves the content; the clip region stays where it is on screen.
	/// </summary>
	public void MoveRelative(Vector3 _relative)
	{
		transform.localPosition += _relative;
		panel.clipOffset -= new Vector2(_relative.x, _relative.y);
	}

	/// <summary>
	/// Moves the content back when the clip region shows past its top or bottom; content shorter
	/// than the region keeps its top at the top. Always at once.
	/// </summary>
	public bool RestrictWithinBounds(bool _instant)
	{
		Vector4 b;
		if (!GetContentRect(out b)) { return false; }

		Vector4 c = panel.localRect;
		float shift = 0f;
		if (b.w - b.y <= c.w - c.y || c.w > b.w) { shift = b.w - c.w; }
		else if (c.y < b.y) { shift = b.y - c.y; }
		if (Mathf.Abs(shift) < 0.001f) { return false; }

		MoveRelative(new Vector3(0f, -shift, 0f));
		return true;
	}

	/// <summary>
	/// The rectangle around the active widgets below this object, in its space.
	/// </summary>
	private bool GetContentRect(out Vector4 _rect)
	{
		Transform t = transform;
		bool found = false;
		_rect = Vector4.zero;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			if (w.cachedTransform == t) { continue; }
			Vector4 r = w.localRect;
			Vector3 a = t.InverseTransformPoint(w.cachedTransform.TransformPoint(new Vector3(r.x, r.y, 0f)));
			Vector3 b = t.InverseTransformPoint(w.cachedTransform.TransformPoint(new Vector3(r.z, r.w, 0f)));
			Vector3 min = Vector3.Min(a, b), max = Vector3.Max(a, b);
			_rect = found ? new Vector4(Mathf.Min(_rect.x, min.x), Mathf.Min(_rect.y, min.y), Mathf.Max(_rect.z, max.x), Mathf.Max(_rect.w, max.y)) :
				new Vector4(min.x, min.y, max.x, max.y);
			found = true;
		}
		return found;
	}
}

/// <summary>
/// Drags its scroll view in NGUI; nothing is dragged here.
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
}
