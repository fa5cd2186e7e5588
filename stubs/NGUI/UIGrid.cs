// Replaces NGUI's UIGrid and SpringPosition (NGUI is a paid UI library that can't be had): lays
// children out in cells, at once or sliding there.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly = false;
	public bool sorted = false;
	public bool hideInactive = true;

	protected bool mInitDone = false;
	protected bool mReposition = false;

	/// <summary>
	/// Lays the children out again in the next Update.
	/// </summary>
	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	protected virtual void Init()
	{
		mInitDone = true;
	}

	/// <summary>
	/// The first layout snaps into place; the grid then sleeps until repositionNow.
	/// </summary>
	protected virtual void Start()
	{
		if (!mInitDone) { Init(); }
		bool smooth = animateSmoothly;
		animateSmoothly = false;
		Reposition();
		animateSmoothly = smooth;
		enabled = false;
	}

	/// <summary>
	/// Runs Start again, so that a grid which sizes its cells in Start (DynamicGrid) measures the
	/// children it has now.
	/// </summary>
	protected virtual void Update()
	{
		if (mReposition) { Start(); }
		enabled = false;
	}

	protected virtual void Sort(List<Transform> _list)
	{
		_list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
	}

	/// <summary>
	/// Places the children in cells from the top left: along a row (Horizontal) or down a column
	/// (Vertical), a new line after maxPerLine cells.
	/// </summary>
	public virtual void Reposition()
	{
		if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this))
		{
			mReposition = true;
			return;
		}
		if (!mInitDone) { Init(); }
		mReposition = false;

		Transform trans = transform;
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < trans.childCount; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!hideInactive || NGUITools.GetActive(t.gameObject)) { children.Add(t); }
		}
		if (sorted) { Sort(children); }

		int x = 0, y = 0;
		foreach (Transform t in children)
		{
			float depth = t.localPosition.z;
			Vector3 pos = (arrangement == Arrangement.Horizontal) ? new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);

			if (animateSmoothly && Application.isPlaying) { SpringPosition.Begin(t.gameObject, pos, 15f); }
			else { t.localPosition = pos; }

			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	/// <summary>
	/// Slides the object's local position to _pos, faster with a higher strength.
	/// </summary>
	public static SpringPosition Begin(GameObject _go, Vector3 _pos, float _strength)
	{
		SpringPosition sp = NGUITools.AddMissingComponent<SpringPosition>(_go);
		sp.target = _pos;
		sp.strength = _strength;
		sp.enabled = true;
		return sp;
	}

	protected virtual void Update()
	{
		Transform t = transform;
		float step = 1f - (float)System.Math.Exp(-strength * Time.unscaledDeltaTime);
		t.localPosition = Vector3.Lerp(t.localPosition, target, step);
		if ((t.localPosition - target).sqrMagnitude < 0.01f)
		{
			t.localPosition = target;
			enabled = false;
		}
	}
}
