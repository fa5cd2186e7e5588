/*
 * Base NGUI popup whose confirm, deny and cancel buttons close it with a Result. OnClose reports
 * that result to onCloseCallback and then hides the object. Awake wires up the buttons, records
 * the parent widget and collects Popup components on direct children; each child is anchored to
 * this popup and its close event is routed to OnChildClose. The first Show adds a collider sized
 * to the parent widget's bounds, and that collider is switched on and off together with the
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class Popup : ZenvaVio.CustomBehaviour 
{
#region Inspector
	[SerializeField] protected UIButton m_confirmButton = null;
	[SerializeField] protected UIButton m_denyButton = null;
	[SerializeField] protected UIButton m_cancelButton = null;
#endregion

	public enum Result { CONFIRMED, DENIED, CANCELED };

#region Members
	protected UIPanel m_panel = null;
#endregion

#region Properties
	public UIPanel cachedPanel { get { if (null == m_panel) { m_panel = GetComponent<UIPanel>(); } return m_panel; } }
	/// <summary>
	/// Filled in Awake from direct children only. ShowChildPopup indexes into it, so it must not be
	/// called before Awake.
	/// </summary>
	public Popup[] children { get; private set; }

	/// <summary>
	/// The base class sets this only in ShowChildPopup and does not clear it when the child closes.
	/// </summary>
	public Popup activeChild { get; protected set; }

	protected UIWidget widget { get; private set; }
	protected UIWidget parentWidget { get; private set; }

	/// <summary>
	/// OnClose invokes this with this popup and the result before Hide runs.
	/// </summary>
	public Action<Popup, Result> onCloseCallback { get; set; }
#endregion

#region Callbacks
	protected virtual void Awake()
	{	
		widget = gameObject.GetComponent<UIWidget>();
		parentWidget = null != cachedTransform.parent ? cachedTransform.parent.gameObject.GetComponent<UIWidget>() : null;
		
		if (null != m_confirmButton) { m_confirmButton.onClick.Add(new EventDelegate(OnConfirmButtonPressed)); }
		if (null != m_denyButton) { m_denyButton.onClick.Add(new EventDelegate(OnDenyButtonPressed)); }
		if (null != m_cancelButton) { m_cancelButton.onClick.Add(new EventDelegate(OnCancelButtonPressed)); }
		

		// child popups				
		List<Popup> _popups = new List<Popup>();
		for (int i = 0; i < transform.childCount; i++) 	
		{
			Popup _child = transform.GetChild(i).gameObject.GetComponent<Popup>();
			if (null != _child) 
			{
				// Activating the child runs its Awake if that has not happened yet, which sets its
				// widget. Without this, SetAnchor would reach a null widget on children that start
				// inactive.
				bool _isActive = _child.gameObject.activeSelf;
				_child.gameObject.SetActive(true);
				_child.onCloseCallback += OnChildClose;
				_child.widget.SetAnchor(cachedTransform);
				_popups.Add(_child);
				
				_child.gameObject.SetActive(_isActive);
			}
		}
		children = _popups.ToArray();
	}

	void OnEnable()
	{
		// The collider's enabled state follows the object's active state.
		if (null != collider) {collider.enabled = true; }
	}
	void OnDisable()
	{
		if (null != collider) { collider.enabled = false; }
	}
#endregion

#region Methods
	public virtual void Show()
	{
		// The collider is added only once. Later Show calls skip the sizing even if the parent
		// widget has since changed size.
		if (null != parentWidget && null == collider)
		{
			BoxCollider _collider = gameObject.AddComponent<BoxCollider>();
			Bounds _b = parentWidget.CalculateBounds();
			_collider.center = _b.center;
			_collider.size = _b.size;
		}
		
		gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	public IEnumerator HideWithDelay(float delay)
	{		
		// The collider is turned off at once, so the popup stops taking raycast hits during the
		// delay while staying visible.
		if (null != collider) 
		{
			collider.enabled = false;
		}
		
		// Waiting in real time lets the delay pass even while timeScale is zero.
		yield return StartCoroutine(CoroutineUtils.WaitForRealSeconds(delay));
		
		// Unity's == reports a destroyed object as null, so a popup destroyed during the wait is
		// left alone.
		if (null != this)
		{
			gameObject.SetActive(false);
		}
	}

	public void ShowChildPopup(int _index)
	{
		// An index at or past Length does nothing.
		if (_index < children.Length)
		{
			activeChild = children[_index];
			activeChild.Show();
		}
	}
	public void ShowChildPopup(Popup _popup)
	{
		// IndexOf returns -1 for a popup that was not collected as a direct child in Awake, and
		// then nothing is shown.
		int _index = System.Array.IndexOf(children, _popup);
		
		if (_index >= 0)
		{
			activeChild = children[_index];
			activeChild.Show();
		}
	}
#endregion

#region Event/Callback Handling
	protected virtual void OnChildClose(Popup _child, Result _result)
	{
	}

	/// <summary>
	/// The callback runs before Hide, so a handler sees the popup still active and may destroy it.
	/// </summary>
	protected virtual void OnClose(Result _result) 
	{
		if (null != onCloseCallback) { onCloseCallback(this, _result); }
		Hide(); 
	}

	public virtual void OnConfirmButtonPressed() { OnClose(Result.CONFIRMED); }
	public virtual void OnDenyButtonPressed() { OnClose(Result.DENIED); }
	public virtual void OnCancelButtonPressed() { OnClose(Result.CANCELED); }
#endregion
}
