/*
 * Instantiates and shows a share popup on each press, or logs an error when no prefab is assigned.
 * The popup's object is destroyed when it closes, whatever the result.
 */
using ZenvaVio;
using UnityEngine;

public class ShareButton : CustomBehaviour 
{
#region Inspector

	[SerializeField] private Popup m_sharePopupPrefab = null;

#endregion

#region Callbacks

	public void OnPressed()
	{
		if (null == m_sharePopupPrefab)
		{
			Debug.LogError("SharePopup prefab is missing.");
			return;
		}

		var sharePopup = Instantiate(m_sharePopupPrefab) as Popup;
		sharePopup.onCloseCallback += OnPopupClosed;
		sharePopup.Show();
	}

	private void OnPopupClosed(Popup popup, Popup.Result result)
	{
		if (null != popup)
		{
			Destroy(popup.gameObject);
		}
	}

#endregion
}
