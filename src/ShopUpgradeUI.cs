/*
 * Builds the upgrade shop at startup. For each item in ShopItemManager it clones the item prefab
 * under the grid, anchors it, routes its upgrade button to MakePurchase, and subscribes to the
 * item's upgrade event so the character plays its cheer animation.
 */
using UnityEngine;

using ZenvaVio;

public class ShopUpgradeUI : CustomBehaviour
{
	[SerializeField]
	ShopItemUI m_itemUIPrefab = null;

	[SerializeField]
	UIGrid m_itemRoot = null;

	[SerializeField]
	Transform m_itemAnchor = null;

	[SerializeField]
	PopupCharacter m_character = null;

	[SerializeField]
	int m_yeahAnimtionRepeat = 3;

	void Start()
	{
		ShopItemManager shopManager = ShopItemManager.instance;
		if( null == shopManager )
			return;

		if (null == m_itemUIPrefab || null == m_itemRoot)
			return;

		ShopItem [] shopItems = shopManager.items;
		foreach( ShopItem shopItem in shopItems )
		{
			// Assigning itemData fills the row immediately, using the item's name for the object
			// name.
			ShopItemUI obj = GameObject.Instantiate(m_itemUIPrefab) as ShopItemUI;
			obj.gameObject.name = shopItem.itemName;
			obj.itemData = shopItem;


			obj.upgradeButtonCallback += shopManager.MakePurchase;

			// Position and scale are reset after reparenting so each clone starts at the grid
			// origin at unit scale before the grid lays it out.
			obj.transform.parent = m_itemRoot.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.anchorTarget = m_itemAnchor;

			// show animation when shop item is upgraded
			shopItem.onItemUpgrade += OnUpgradeSuccess;
		}

		// The grid positions all rows once, after every row exists, without animating.
		m_itemRoot.repositionNow = true;
		m_itemRoot.animateSmoothly = false;
	}

	void OnUpgradeSuccess( ShopItem _item )
	{
		if( null != m_character )
			m_character.Yeah( m_yeahAnimtionRepeat );
	}
}
