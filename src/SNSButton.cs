/*
 * Creates a new instance of the popup prefab on each press, shows it, and destroys that instance
 * when it closes with any result.
 */
using ZenvaVio;
using UnityEngine;

public class SNSButton : CustomBehaviour 
{
#region Inspector

	[SerializeField] private Popup m_popupPrefab = null;

#endregion

#region Members

	/// <summary>
	/// Holds the latest instance. A second press replaces this reference, but each closing popup is
	/// destroyed through the popup argument passed to the callback.
	/// </summary>
	private Popup m_popup = null;

#endregion

	public void OnPressed()
	{
		if (null == m_popupPrefab) { return; }
		
		m_popup = Instantiate(m_popupPrefab) as Popup;
		m_popup.onCloseCallback += OnPopupClose;
		m_popup.Show();
	}

	private void OnPopupClose(Popup _popup, Popup.Result _result)
	{
		if (null != m_popup)
		{
			Destroy(_popup.gameObject);
		}
	}
}
