using ZenvaVio;
using UnityEngine;

public class ShareButton : CustomBehaviour 
{
#region Inspector

	[SerializeField] private Popup m_sharePopupPrefab = null;

#endregion

#region Callbacks

	/// <summary>
	/// Each press makes its own popup instance, which destroys itself when it closes.
	/// </summary>
	public void OnPressed()
	{
		if (null == m_sharePopupPrefab)
		{
			Debug.LogError("SharePopup prefab is missing.");
			return;
		}

		var _shareShop = Instantiate(m_sharePopupPrefab) as Popup;
		_shareShop.onCloseCallback += OnPopupClosed;
		_shareShop.Show();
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
