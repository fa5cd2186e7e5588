/*
 * Sends the player to the StartScreen scene. This happens at once, or, when a confirmation popup
 * is assigned, only after that popup closes with CONFIRMED. Awake subscribes to the popup's close
 * callback, so the popup must be set before Awake runs.
 */
using ZenvaVio;
using UnityEngine;
using System.Collections;

public class HomeButton : CustomBehaviour 
{
#region Inspector

	[SerializeField] private Popup m_confirmationPopup = null;

#endregion
	
#region Callbacks

	void Awake()
	{
		if (null != m_confirmationPopup) { m_confirmationPopup.onCloseCallback += OnPopupClose; }
	}

#endregion

#region Member Functions

	public void OnPressed()
	{
		if (null == m_confirmationPopup)
		{
			StartCoroutine(LoadStartScreen());
		}
		else
		{
			m_confirmationPopup.Show();
		}
	}

	private void OnPopupClose(Popup _popup, Popup.Result _result)
	{
		if (_result == Popup.Result.CONFIRMED) { StartCoroutine(LoadStartScreen()); }
	}

	private IEnumerator LoadStartScreen()
	{
		// Waiting for the end of the frame lets the current frame finish before the scene is
		// replaced.
		yield return new WaitForEndOfFrame();
		Application.LoadLevel("StartScreen");
	}
#endregion
}
