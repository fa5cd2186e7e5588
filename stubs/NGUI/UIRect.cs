// Replaces NGUI's UIRect (NGUI is a paid UI library that can't be had): a rectangle that can be
// anchored to the sides of another one.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }
		public AnchorPoint(float _relative) { relative = _relative; }

		/// <summary>
		/// Sets absolute so that the anchored side lies at _localPos in _parent's space.
		/// </summary>
		public void SetHorizontal(Transform _parent, float _localPos)
		{
			absolute = Mathf.FloorToInt(_localPos - Side(_parent, true) + 0.5f);
		}

		/// <summary>
		/// The point 'relative' of the way across the target's rectangle (its position when it
		/// has none), in _parent's space.
		/// </summary>
		public float Side(Transform _parent, bool _horizontal)
		{
			UIRect rect = target.GetComponent<UIRect>();
			Vector4 r = null != rect ? rect.localRect : Vector4.zero;
			Vector3 p = _horizontal ? new Vector3(Mathf.Lerp(r.x, r.z, relative), (r.y + r.w) * 0.5f, 0f) :
				new Vector3((r.x + r.z) * 0.5f, Mathf.Lerp(r.y, r.w, relative), 0f);
			p = target.TransformPoint(p);
			if (null != _parent) { p = _parent.InverseTransformPoint(p); }
			return _horizontal ? p.x : p.y;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	private Transform m_trans;

	public Transform cachedTransform { get { if (null == m_trans) { m_trans = transform; } return m_trans; } }

	/// <summary>
	/// The rectangle in its own space: x = left, y = bottom, z = right, w = top.
	/// </summary>
	public abstract Vector4 localRect { get; }

	/// <summary>
	/// Takes the anchored sides, in the parent's space, for the axes that are anchored.
	/// </summary>
	protected abstract void OnAnchor(float _left, float _bottom, float _right, float _top, bool _horizontal, bool _vertical);

	/// <summary>
	/// Fills the target: every side on the target's matching side.
	/// </summary>
	public void SetAnchor(Transform _target)
	{
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = _target;
		leftAnchor.relative = bottomAnchor.relative = 0f;
		rightAnchor.relative = topAnchor.relative = 1f;
		leftAnchor.absolute = rightAnchor.absolute = bottomAnchor.absolute = topAnchor.absolute = 0;
		UpdateAnchors();
	}

	/// <summary>
	/// An axis follows its anchors when both of its sides have a target.
	/// </summary>
	public void UpdateAnchors()
	{
		bool h = null != leftAnchor.target && null != rightAnchor.target;
		bool v = null != bottomAnchor.target && null != topAnchor.target;
		if (!h && !v) { return; }

		Transform p = cachedTransform.parent;
		OnAnchor(h ? leftAnchor.Side(p, true) + leftAnchor.absolute : 0f, v ? bottomAnchor.Side(p, false) + bottomAnchor.absolute : 0f,
			h ? rightAnchor.Side(p, true) + rightAnchor.absolute : 0f, v ? topAnchor.Side(p, false) + topAnchor.absolute : 0f, h, v);
	}

	protected virtual void Update()
	{
		UpdateAnchors();
	}
}
