/*
 * Builds one ShopItem component per item type on this GameObject, with tiers taken from the saved
 * upgrades, sorts them by type, and handles purchases. If Database or the player data is missing,
 * items stays null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ZenvaVio;

public class ShopItemManager : SingletonBehaviour<ShopItemManager>
{
    private PlayerPersistantData m_playerData;

	void Awake() {

        m_playerData = SingletonBehaviour<PlayerPersistantData>.GetInstanceOrCreate( "PlayerInfo" );
        var itemDb = Singleton<Database>.instance;
        if( null == itemDb ||
            null == m_playerData ) {

            return;
        }

        var itemList = new List< ShopItem >();
        for( int i = 0; (int)ItemData.ItemType.__MAX__ > i; ++i ) {

            var component = gameObject.AddComponent< ShopItem >();
            component.Init( ( ItemData.ItemType )i );
            component.tier = m_playerData.itemUpgrades[i];
            itemList.Add( component );
        }

        items = itemList.ToArray();
        Array.Sort( items );
    }

    public ShopItem[] items {
        get;
        private set;
    }

    public void MakePurchase( ShopItem _item )
    {
        // The price is read before Upgrade, so the charge is for the current tier: with price 100
        // and 250 currency, 150 is left and the tier moves up by one.
        if( _item.price <= m_playerData.currency &&
            !_item.fullUpgrade ) {

            m_playerData.currency -= _item.price;
            _item.Upgrade();
            // The new tier is written back into the saved slot for this type, so Save stores it.
            m_playerData.itemUpgrades[ ( int )_item.itemType ] = _item.tier;

            m_playerData.Save();
        }
    }
}
