/*
 * Share dialog that hides its own panel as soon as it is created, then at the end of the first
 * frame opens the Android share sheet with a random localized message containing the high score.
 * The message set depends on the scene: shop shares use the friend messages, and gameplay shares
 * use the self messages. OnShareDone handles every share result. For a friend share that can still
 * earn the reward, it grants the reward, saves and shows a reward popup. It then clears the
 * pending-share flag and closes this popup if its panel is still hidden.
 */
using UnityEngine;
using System.Collections;

public class ShareSNS : ZenvaVio.CustomBehaviour
{
	private enum MessageType
	{
		SHARE_ME,
		SHARE_FRIEND
	};
	private UIPanel m_panel;

	[SerializeField]
	private MessageType m_messageType = MessageType.SHARE_ME;

	[SerializeField]
	private Popup m_rewardPopupPrefab = null;

	[SerializeField]
	private UIButton m_facebookButton;

	[SerializeField]
	private UIButton m_lineButton;
	
	[SerializeField]
	private UIButton m_wechatButton;

	/// <summary>
	/// Localization keys; one is picked at random for each message.
	/// </summary>
	private static string[] SHARE_ME_MSG_IDS = 
	{
		"MSG_SNS_SHARE_ME",
		"MSG_SNS_SHARE_ME_2",
		"MSG_SNS_SHARE_ME_3",
		"MSG_SNS_SHARE_ME_4",
		"MSG_SNS_SHARE_ME_5",
	};

	private static string[] SHARE_FRIEND_MSG_IDS = 
	{
		"MSG_SNS_SHARE_FRIEND",
		"MSG_SNS_SHARE_FRIEND_2",
		"MSG_SNS_SHARE_FRIEND_3",
		"MSG_SNS_SHARE_FRIEND_4",
		"MSG_SNS_SHARE_FRIEND_5",
	};

	private UIPanel cachedPanel
	{
		get
		{
			if (null == m_panel)
			{
				m_panel = GetComponent<UIPanel>();
			}
			return m_panel;
		}
	}

	private void OnDisable()
	{
		if (null != WechatManager.instance)
		{
			// Removing a handler that was never added leaves a delegate unchanged.
			WechatManager.instance.OnShareCallback -= OnShareDone;
		}
	}
	
	private void Awake()
	{
		// Check share message type
		if (Application.loadedLevelName == "ShopScreen")
		{
			// Any other scene keeps the type set in the inspector.
			m_messageType = MessageType.SHARE_FRIEND;
		}
		else if (Application.loadedLevelName == "GamePlay")
		{
			m_messageType = MessageType.SHARE_ME;
		}

		bool hasOtherSNS = false;

		// Line is supported only.
		if (!SystemUtils.HasSNSOfType(SocialNetworkType.Line))
		{
			if (null != m_lineButton)
			{
				m_lineButton.gameObject.SetActive(false);
			}
		}
		else
		{
			hasOtherSNS = true;
		}

		// Wechat is supported only.
		if (!SystemUtils.HasSNSOfType(SocialNetworkType.Wechat))
		{
			if (null != m_wechatButton)
			{
				m_wechatButton.gameObject.SetActive(false);
			}
		}
		else
		{
			hasOtherSNS = true;
		}

		// Open android share if running on android.
		UIPanel panel = cachedPanel;
		if (null == panel)
		{
			Debug.LogError("Panel component is missing.");
			return;
		}
		// The panel stays disabled while the native share sheet is open; OnShareDone reads that
		// state to decide whether to close this popup.
		panel.enabled = false;
		StartCoroutine(OpenAndroidShare());
	}

	private IEnumerator OpenAndroidShare()
	{
		// Waits until the end of the first frame before opening the share sheet.
		yield return new WaitForEndOfFrame();

		// Get Localized message.
		string message = GetShareMessage();
		if (string.IsNullOrEmpty(message))
		{
			Debug.LogError("Message is empty.");
			yield break;
		}

		// Open Android share SNS dialog.
		SystemUtils.ShareAndroid(message, OnShareDone);
	}

	private string GetShareMessage()
	{
		// Open localizmation dictionary.
		Localization localization = Localization.instance;
		if (null == localization)
		{
			Debug.LogWarning("[UILocalize] Localization gameobject is not found.");
			// An empty result means no message, and every caller treats it as a reason not to
			// share.
			return string.Empty;
		}
		
		if (null == PlayerPersistantData.instance)
		{
			return string.Empty;
		}
		int highScore = PlayerPersistantData.instance.highScore;

		// Random message based on message type.
		string sharedMessage;
		switch (m_messageType)
		{
		case MessageType.SHARE_FRIEND:
			{
				// Random.Range with ints excludes its upper bound, so the index runs from 0 to 4
				// over the five keys.
				int messageIndex = Random.Range(0, SHARE_FRIEND_MSG_IDS.Length);
				sharedMessage = localization.Get(SHARE_FRIEND_MSG_IDS[messageIndex]);
				break;
			}
			
		case MessageType.SHARE_ME:
		default:
			{
				int messageIndex = Random.Range(0, SHARE_ME_MSG_IDS.Length);
				sharedMessage = localization.Get(SHARE_ME_MSG_IDS[messageIndex]);
				break;
			}
		}

        // The localized text takes the high score as {0} and this url as {1}.
        string url = "http://short.example/game2014";

        // Attach target URL
        string formattedMessage = string.Format(sharedMessage, highScore, url);
		Debug.Log(formattedMessage);
		if (null != SocialManager.instance)
		{
			bool canClaimReward = SocialManager.instance.CanClaimShareReward() && MessageType.SHARE_FRIEND == m_messageType;
			if (canClaimReward)
			{
				// A share is marked pending on each message build that can still earn the reward;
				// OnShareDone clears the mark by passing false.
				PlayerPersistantData.instance.socialData.SetFlagForShareSNS(true, true);
			}
		}
		return formattedMessage;
	}

	public void OnFacebookSelected()
	{
		string message = GetShareMessage();
		if (string.IsNullOrEmpty(message))
		{
			Debug.LogError("Message is empty.");
			return;
		}
		SystemUtils.ShareAndroid(message, OnShareDone);
	}
	
	public void OnLineSelected()
	{
		string message = GetShareMessage();
		if (string.IsNullOrEmpty(message))
		{
			Debug.LogError("Message is empty.");
			return;
		}
		SystemUtils.ShareAndroid(message, OnShareDone);
	}

	public void OnWechatSelected()
	{
		string message = GetShareMessage();
		if (string.IsNullOrEmpty(message))
		{
			Debug.LogError("Message is empty.");
			return;
		}
		SystemUtils.ShareAndroid(message, OnShareDone);
	}

	private void OnShareDone(bool result)
	{
		// Remove callback
		if (null != WechatManager.instance)
		{
			WechatManager.instance.OnShareCallback -= OnShareDone;
		}

		// Update SNS settings.
		if (result)
		{
			Debug.Log("Story shared successfully.");

			if (null == SocialManager.instance)
			{
				Debug.LogError("SocialManager is missing.");
				return;
			}

			// Mark that player has shared the story.
			bool canClaimReward = SocialManager.instance.CanClaimShareReward() && MessageType.SHARE_FRIEND == m_messageType;
			// Only friend shares earn the reward, and only while SocialManager still allows
			// claiming it.
			if (canClaimReward)
			{
				if (null == PlayerPersistantData.instance)
				{
					Debug.LogError("PlayerPersistantData is missing.");
					return;
				}
				int rewardAmount = SocialManager.instance.shareRewardAmount;
				PlayerPersistantData.instance.currency += rewardAmount;
				PlayerPersistantData.instance.Save();

				// Save reward time to internal storage.
				PlayerPersistantData.instance.socialData.SetShareTimeToNow(true);

				// Show reward popup
				if (null != m_rewardPopupPrefab)
				{
					var obj = Instantiate(m_rewardPopupPrefab) as Popup;
					// OnPopupClosed destroys the reward popup once it closes.
					obj.onCloseCallback += OnPopupClosed;
					obj.Show();
				}
			}
		}
		else
		{
			Debug.Log("Share story failed for unknown reason.");
		}

		// Reset SNS waiting.
		if (null != PlayerPersistantData.instance)
		{
			// Cleared on success and failure alike, undoing the pending flag set in
			// GetShareMessage.
			PlayerPersistantData.instance.socialData.SetFlagForShareSNS(false, true);
		}

		// Close share dialog only if it wasn't completed by native android SNS share popup.
		if (null != cachedPanel && !cachedPanel.enabled)
		{
			// Close me on Me should close when cancel button is pressed
			Popup popup = GetComponent<Popup>();
			if (null == popup)
			{
				Debug.LogError("Popup component is missing.");
				return;
			}
			// Cancels through the Popup so the dialog closes the same way as with its cancel
			// button.
			popup.OnCancelButtonPressed();
		}
	}

	private void OnPopupClosed(Popup popup, Popup.Result result)
	{
		if (null != popup)
		{
			Destroy(popup.gameObject);
		}
	}
}
