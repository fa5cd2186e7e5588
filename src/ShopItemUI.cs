/*
 * Shows one shop item in a widget. Assigning itemData fills in the type icon, the localized name
 * and description, the tier markers and either the upgrade panel or the completed panel. Update
 * repeats that refresh every frame, so the upgrade button follows the player's currency as it
 * changes. Pressing upgrade passes the item to upgradeButtonCallback, which the owner sets.
 */
using UnityEngine;
using ZenvaVio;
using System;

[RequireComponent(typeof(UIWidget))]
public class ShopItemUI : CustomBehaviour
{
	[SerializeField]
	UILocalize m_itemName = null;

	[SerializeField]
	UILocalize m_description = null;

	[SerializeField]
	UIButton m_upgradeButton = null;

	[SerializeField]
	UILabel m_priceTag = null;

	[SerializeField]
	Transform m_upgradeRoot = null;

	[SerializeField]
	Transform m_upgradeCompleteRoot = null;

	/// <summary>
	/// There is one icon per item type, and the icon whose index equals the item's numeric itemType
	/// is the only one shown.
	/// </summary>
	[SerializeField]
	UISprite[] m_icons = null;

	/// <summary>
	/// These tier markers are used only when the array length equals UpgradeInfo.TIER_COUNT;
	/// otherwise they are left untouched.
	/// </summary>
	[SerializeField]
	UISprite[] m_upgradeOnIcons = null;

	[SerializeField]
	float m_horizontalAnchor = 0.0f;

	ShopItem m_itemData = null;
	public ShopItem itemData
	{
		get
		{
			return m_itemData;
		}
		set
		{
			m_itemData = value;
			UpdateItemInfo(value);
		}
	}

	/// <summary>
	/// Points both horizontal anchors at the target, passing +m_horizontalAnchor to the left edge
	/// and its negation to the right, so a value of 20 gives 20 and -20. It needs Awake to have run
	/// first, because it uses m_thisWidget.
	/// </summary>
	public Transform anchorTarget
	{
		set
		{
			m_thisWidget.leftAnchor.target = value;
			m_thisWidget.rightAnchor.target = value;

			m_thisWidget.leftAnchor.SetHorizontal(value, m_horizontalAnchor);
			m_thisWidget.rightAnchor.SetHorizontal(value, -m_horizontalAnchor);
		}
	}

	UIWidget m_thisWidget = null;

	void Awake()
	{
		m_thisWidget = gameObject.GetComponent<UIWidget>();
	}

	void UpdateItemInfo(ShopItem _item)
	{
		if (null == _item)
			return;

		// The enum's numeric value is used as the icon index, so the enum order must match the
		// order of m_icons. For example, a value of 2 shows only m_icons[2].
		int itemTypeIndex = (int)_item.itemType;

		if (m_icons != null)
		{
			for (int i = 0; i < m_icons.Length; ++i)
				m_icons[i].gameObject.SetActive(i == itemTypeIndex);
		}

		if (null != m_itemName)
		{
			m_itemName.key = _item.itemName;
			m_itemName.Localize();
		}

		UpdateDescription(_item);

		if (m_upgradeOnIcons != null && m_upgradeOnIcons.Length == UpgradeInfo.TIER_COUNT)
		{
			// Markers below the tier are lit. With tier 2, markers 0 and 1 are shown and the rest
			// are hidden.
			for (int i = 0; i < UpgradeInfo.TIER_COUNT; ++i)
				m_upgradeOnIcons[i].gameObject.SetActive(i < _item.tier);
		}

		if (null != m_upgradeRoot && null != m_upgradeCompleteRoot)
		{
			// A fully upgraded item hides the price panel and shows the completed panel. Both
			// roots must be assigned, or this whole block is skipped.
			if (_item.fullUpgrade)
			{
				m_upgradeCompleteRoot.gameObject.SetActive(true);
				m_upgradeRoot.gameObject.SetActive(false);
				if (null != m_upgradeButton)
				{
					m_upgradeButton.isEnabled = false;
				}
			}
			else
			{
				m_upgradeRoot.gameObject.SetActive(true);
				m_upgradeCompleteRoot.gameObject.SetActive(false);

				if (null != m_priceTag)
					m_priceTag.text = _item.price.ToString();
				if (null != m_upgradeButton)
				{
					m_upgradeButton.isEnabled = true;
				}
			}
		}

		// This runs last, so it overrides the button state set above. The button is enabled only
		// when the item is not fully upgraded and currency is at least the price. For example,
		// currency 400 against price 500 disables it.
		PlayerPersistantData playerInfo = PlayerPersistantData.GetInstanceOrCreate("PlayerInfo");
		if( null != playerInfo && null != m_upgradeButton )
			m_upgradeButton.isEnabled = ( !itemData.fullUpgrade && !(playerInfo.currency < _item.price) );
	}

	void UpdateDescription(ShopItem _item)
	{
		if (null != m_description)
		{
			m_description.key = _item.description;
			m_description.Localize();

			// The localized text is used as a format string, and its {0} receives the item's
			// duration.
			UILabel langLabel = m_description.gameObject.GetComponent<UILabel>();
			langLabel.text = string.Format(langLabel.text, _item.duration.ToString());
		}
	}

	/// <summary>
	/// A fully upgraded item stays disabled even when _enable is true. The next refresh in Update
	/// recomputes the state from currency whenever player data exists.
	/// </summary>
	public void EnableUpgradeButton(bool _enable)
	{
		if (null != m_upgradeButton)
			m_upgradeButton.isEnabled = ( !itemData.fullUpgrade && _enable );
	}


	public Action<ShopItem> upgradeButtonCallback = null;
	public void OnUpgradeButtonPressed()
	{
		if (null != upgradeButtonCallback)
			upgradeButtonCallback(this.itemData);
	}

	/// <summary>
	/// Refreshing every frame keeps the icons, price and button state current without an explicit
	/// change notification.
	/// </summary>
	void Update()
	{
		UpdateItemInfo(this.itemData);
	}
}
