/*
 * While enabled, the button registers itself with the AndroidBackButtonManager singleton, creating
 * the manager if needed. On disable it unregisters. OnPressed forwards a click to the sibling
 * UIButton as if it had been tapped.
 */
using ZenvaVio;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UIButton))]
public class IAndroidBackButton : MonoBehaviour 
{
#region Members

	private UIPanel m_panel;
	private UIButton m_button;

#endregion

#region Properties

	public UIPanel cachedPanel { get { if (null == m_panel) { m_panel = GetComponent<UIPanel>(); } return m_panel; } }

	private UIButton cachedButton { get { if (null == m_button) { m_button = GetComponent<UIButton>(); } return m_button; } }

#endregion
	#region Callbacks

	void Awake()
	{
	}

	void OnEnable()
	{
		AndroidBackButtonManager.GetInstanceOrCreate(string.Empty).Register(this);
	}

	void OnDisable()
	{
		// This reads instance rather than calling GetInstanceOrCreate, so disabling never creates
		// a manager, for example while the scene is being torn down.
		if (null == AndroidBackButtonManager.instance) { return; }
		AndroidBackButtonManager.instance.UnRegister(this);
	}
	
	public void OnPressed()
	{
		if (null != cachedButton)
		{
			// DontRequireReceiver keeps SendMessage from logging an error when no component
			// handles OnClick.
			cachedButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
	#endregion
}
