/*
 * Stretches this object's NGUI widget horizontally to a target rect by anchoring both its left and
 * right edges to that target, inset by an offset. Start applies the inspector values, and
 * UpdateAnchor can retarget at runtime.
 */
using ZenvaVio;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class AutoResizeWidget : CustomBehaviour 
{
	#region Inspector

	[SerializeField] private UIRect m_horizontalAnchorTarget = null;
	[SerializeField] private int m_anchorWidthOffset = 0;

	#endregion

	#region Members

	private UIWidget m_widget = null;

	#endregion

	#region Properties

	public UIWidget widget
	{
		get { if (null == m_widget) { m_widget = gameObject.GetComponent<UIWidget>(); } return m_widget; }
	}

	#endregion

	#region Callbacks

	void Start()
	{	
		UpdateAnchor(m_horizontalAnchorTarget, m_anchorWidthOffset);
	}

	public void UpdateAnchor(UIRect _target, int _widthOffset)
	{
		m_horizontalAnchorTarget = _target;
		m_anchorWidthOffset = _widthOffset;

		// The new target and offset are stored before this check, so a null target leaves the
		// widget's current anchors as they were.
		if (null == _target) { return; }

		widget.leftAnchor.target = m_horizontalAnchorTarget.cachedTransform;
		widget.rightAnchor.target = m_horizontalAnchorTarget.cachedTransform;

		// The two edges move inward by the same amount, so an offset of 20 makes the widget 40
		// narrower than its target, and a negative offset widens it.
		widget.leftAnchor.absolute = m_anchorWidthOffset;
		widget.rightAnchor.absolute = -m_anchorWidthOffset;
	}

	#endregion
}
