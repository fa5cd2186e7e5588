/*
 * Shows either a plain share label or a reward label with an icon, depending on whether
 * SocialManager says the share reward can still be claimed, and opens a share popup when pressed.
 * Awake subscribes to the localizer's finish event so the reward amount can be formatted into the
 * localized text. The labels are refreshed in Start and again after each share popup closes,
 * before the popup is destroyed.
 */
using UnityEngine;

public class ShareRewardButton : MonoBehaviour 
{
#region Inspector

	[SerializeField] private UILocalize m_localize = null;
	[SerializeField] private UILabel m_shareLabel = null;
	[SerializeField] private UILabel m_shareRewardLabel = null;
	[SerializeField] private UISprite m_shareRewardIcon = null;
	[SerializeField] private Popup m_sharePopupPrefab = null;

#endregion

#region Callbacks

	private void Awake()
	{
		if (null == m_localize) 
		{
			Debug.LogError("Localize component is missing.");
			// Without a localizer the method returns before subscribing, so the reward amount is
			// never put into the text.
			return;
		}

		m_localize.onFinishLocalize += OnFinishLocalize;
	}

	private void Start()
	{
		UpdateLabel();
	}

#endregion

#region Member Functions

	private void UpdateLabel()
	{
		if (null == SocialManager.instance)
		{
			Debug.LogError("SocialManager is missing.");
			return;
		}

		var _canClaim = SocialManager.instance.CanClaimShareReward();

		// The reward label and icon always match each other and the plain label is their opposite,
		// so exactly one variant is visible.
		m_shareRewardLabel.gameObject.SetActive(_canClaim);
		m_shareRewardIcon.gameObject.SetActive(_canClaim);
		
		m_shareLabel.gameObject.SetActive(!_canClaim);
	}

	private void OnFinishLocalize(UILocalize target)
	{
		if (null != target)
		{
			if (null == SocialManager.instance)
			{
				Debug.LogError("SocialManager is missing.");
				return;
			}

			var _shareAmount = SocialManager.instance.shareRewardAmount;

			// The localized text is used as a format string whose {0} receives the amount; for
			// example, "Share +{0}" with 50 becomes "Share +50".
			var _label = target.GetComponent<UILabel>();
			var _text = _label.text;
			var _formattedText = string.Format(_text, _shareAmount);
			_label.text = _formattedText;
		}
	}

#endregion
	
#region Callback Functions

	public void OnPressed()
	{
		if (null == m_sharePopupPrefab) 
		{
			Debug.LogError("Share popup prefab is missing.");
			return;
		}

		var sharePopup = Instantiate(m_sharePopupPrefab) as Popup;
		sharePopup.onCloseCallback += OnPopupClosed;
		sharePopup.Show();
	}

	private void OnPopupClosed(Popup popup, Popup.Result result)
	{
		// The claim state is read from SocialManager again whenever a share popup closes.
		UpdateLabel();
		
		if (null != popup)
		{
			Destroy(popup.gameObject);
		}
	}

#endregion
}
