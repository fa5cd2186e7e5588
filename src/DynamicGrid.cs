/*
 * Extends the NGUI grid so that a horizontal row of active children is centred inside this
 * object's widget, with a fixed gap between cells. Start counts the active child widgets,
 * stretches each one to the widget's height and takes the cell size from the first. Reposition
 * then uses that count to lay out the row. Start runs again on every screen resize through a
 * UICamera event that Awake subscribes to and OnDestroy removes.
 */
using System.Collections.Generic;

using ZenvaVio;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class DynamicGrid : UIGrid 
{
#region Members

	/// <summary>
	/// Only Start sets this, and Reposition centres with it, so children that are activated or
	/// deactivated later are not counted until Start runs again.
	/// </summary>
	private int m_activeCount = 0;
	
#endregion
#region Inspector

	[SerializeField] private float m_gap = 10.0f;

#endregion

#region Callbacks

	void Awake()
	{
		UICamera.onScreenResize += OnScreenSizeChanged;
	}
	void OnDestroy()
	{
		UICamera.onScreenResize -= OnScreenSizeChanged;
	}

	void OnScreenSizeChanged()
	{
		Start();
	}

	protected override void Start()
	{
		UIWidget _widget = GetComponent<UIWidget>();
		Transform _trans = transform;

		m_activeCount = 0;

		if (arrangement == Arrangement.Horizontal)
		{
			for (int i = 0; i < _trans.childCount; ++i)
			{
				Transform _t = _trans.GetChild(i);
				UIWidget _item = _t.GetComponent<UIWidget>();

				if (null == _item || !_item.gameObject.activeInHierarchy)
				{ continue; }

				++m_activeCount;
								
				_item.height = _widget.height;
				
				// The first active item sets the cell size.
				if (1 == m_activeCount)
				{
					cellWidth = _item.width;
					cellHeight = _item.height;
				}
			}
		}

		base.Start();
	}

	public override void Reposition () 
	{
		// In play mode, before init, with the grid active, the layout is deferred by raising the
		// reposition flag instead of positioning children now.
		if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this)) 
		{
			mReposition = true;
			return;
		}
		
		if (!mInitDone) Init();
		
		mReposition = false;
		int _c = 0;
		int _r = 0;
		
		UIWidget _widget = GetComponent<UIWidget>();
		Transform _trans = transform;
		
		List<Transform> _children = new List<Transform>();
		
		for (int i = 0, imax = _trans.childCount; i < imax; ++i)
		{
			Transform _child = _trans.GetChild(i);
			
			if (null != _child)
			{
				if (!hideInactive || NGUITools.GetActive(_child.gameObject))
				{
					_children.Add(_child);
				}
			}
		}
		if (sorted) Sort(_children);

		for (int i = 0, imax = _children.Count; i < imax; ++i)
		{
			Transform _t = _children[i];

			if (!NGUITools.GetActive(_t.gameObject) && hideInactive)
			{ continue; }

			float _depth = _t.localPosition.z;
			
			// Worked example: width 500, centre pivot, 3 cells of 100 and a gap of 10 give -250 +
			// (500 - 20 - 300) * 0.5 + 50 = -110, so the cells land at -110, 0 and 110.
			float _left = (_widget.pivot == UIWidget.Pivot.Center) ? -_widget.width * 0.5f : 0.0f;
			_left += (_widget.width - m_gap * (m_activeCount - 1) - cellWidth * m_activeCount) * 0.5f;
			_left += cellWidth * 0.5f;
			
			// The vertical layout ignores the gap and the centring: it steps down by cellHeight
			// for each item and right by cellWidth for each line.
			Vector3 _pos = (arrangement == Arrangement.Horizontal) ?
				new Vector3(_left + (cellWidth + m_gap) * _c, -cellHeight * _r, _depth) :
				new Vector3(cellWidth * _r, -cellHeight * _c, _depth);
			
			if (animateSmoothly && Application.isPlaying)
			{
				// SpringPosition animates toward the target with a strength of 15 instead of
				// snapping to it.
				SpringPosition.Begin(_t.gameObject, _pos, 15f);
			}
			else
			{
				_t.localPosition = _pos;
			}
			
			// A maxPerLine of zero or less keeps every item on a single line.
			if (++_c >= maxPerLine && maxPerLine > 0) { _c = 0; ++_r; }
		}
	}
#endregion
}
