/*
 * Handles the options-screen social buttons. Refresh shows a checkmark sprite on each button whose
 * service is connected, and the button handlers start a login or an FB logout, then call Refresh
 * again once the result is known. Each login disables its button until the callback re-enables it.
 */
using UnityEngine;

public class SNSSettings : MonoBehaviour 
{
	[SerializeField]
	private UIButton m_gameCenterButton;
	
	[SerializeField]
	private UIButton m_facebookButton;

	[SerializeField]
	private UIButton m_lineButton;
	
	[SerializeField]
	private UIButton m_wechatButton;

	private bool m_autoShowLeaderboardUI = false;

	#region Methods
	
	private void Awake()
	{
		// Hide the game center button by default.
		if (null != m_gameCenterButton)
		{
			// Nothing in this class shows the button again.
			m_gameCenterButton.gameObject.SetActive(false);
		}

		// Hide the game center button if missing out option has been chosen previously.
		if (null != m_gameCenterButton && null != PlayerPersistantData.instance)
		{
			bool missedOut = PlayerPersistantData.instance.socialData.HasMissedOutGameCenterForever();
			if (missedOut)
			{
				m_gameCenterButton.gameObject.SetActive(false);
			}
		}
	}

	// Use this for initialization
	private void Start () 
	{
		Refresh();
	}

	public void Refresh()
	{
		// Highlight connected buttons.
		bool connected;
		// FB counts as not connected when SocialManager is absent.
		connected = (null != SocialManager.instance) && SocialManager.instance.IsConnectedToFB();
		UpdateButtonState(m_facebookButton, connected);
		connected = Social.localUser.authenticated;
		UpdateButtonState(m_gameCenterButton, connected);
		// The Line and Wechat checkmarks are always hidden.
		UpdateButtonState(m_lineButton, false);
		UpdateButtonState(m_wechatButton, false);
	}

	private void UpdateButtonState(UIButton button, bool connected)
	{
		if (null != button)
		{
			// Setting IsEnabled property here causes TweenColor to be messed up.
			var checkmark = button.transform.GetChild(0);
			if (null == checkmark)
			{
				return;
			}
			var sprite = checkmark.GetComponent<UISprite>();
			if (null == sprite)
			{
				return;
			}

			sprite.enabled = connected;
		}
	}

	private void OnDisable()
	{
		// Clear all of the callbacks on disable.
        if (null == SocialManager.instance)
        {
            return;
        }
        SocialManager.instance.ClearCallbacks();
        SocialManager.instance.ClearGameCenterCallbacks();
	}

	private void OnGameCenterLoginCallback(bool result)
	{
		// The button is re-enabled on both outcomes, and the leaderboard opens only after a
		// successful login started from the button.
		if (result)
		{
			if (m_autoShowLeaderboardUI)
			{
				Social.ShowLeaderboardUI();
			}
			m_autoShowLeaderboardUI = false;
			Refresh();
		}

		if (null != m_gameCenterButton)
		{
			m_gameCenterButton.isEnabled = true;
		}
	}

	public void OnGameCenterButtonPressed()
	{
		if (Social.localUser.authenticated)
		{
			Social.ShowLeaderboardUI();
		}
		else
		{
			if (null != m_gameCenterButton)
			{
				m_gameCenterButton.isEnabled = false;
			}
			m_autoShowLeaderboardUI = true;
			Debug.Log("Logging in to Game Center from Options screen.");
			SocialManager.instance.LoginGameCenter(OnGameCenterLoginCallback);
		}
	}

	public void OnLineButtonPressed()
	{
	}

	public void OnWechatButtonPressed()
	{
	}

	public void OnFacebookButtonPressed()
	{
        if (null == SocialManager.instance)
        {
            return;
        }

		bool isConnected = SocialManager.instance.IsConnectedToFB();
		if (isConnected)
		{
			Debug.Log("Logging out Facebook.");
		    // Disconnect is treated as immediate, so the checkmark is refreshed here without
		    // waiting for a callback.
		    SocialManager.instance.DisconnectFB();
			Refresh();
		}
		else
		{
			if (null != m_facebookButton)
			{
				m_facebookButton.isEnabled = false;
			}
			Debug.Log("Logging in to Facebook");
			SocialManager.instance.ConnectFB(OnConnectFBCallback);
		}
	}

	private void OnConnectFBCallback(bool success)
	{
		if (null != m_facebookButton)
		{
			// The button is re-enabled before checking the result, so it recovers on failure as
			// well.
			m_facebookButton.isEnabled = true;
		}

		if (success)
		{
			Debug.Log("Connected to Facebook.");
			Refresh();
		}
		else
		{
			Debug.Log("Failed to connect to Facebook from Options screen.");
		}
	}

	#endregion
}
