/*
 * One shop entry per item type: its tier, from 1 to TIER_COUNT, selects the name, description,
 * price and duration from the UpgradeInfo arrays, Upgrade raises the tier, and entries sort by
 * item type. Init must run before these getters, because m_upgradeInfo is null until then.
 */
using System;
using UnityEngine;
using ZenvaVio;

public class ShopItem : DataComponent, IComparable
{
    public ItemData.ItemType itemType;
    [SerializeField] private int m_tier = 1;
    private UpgradeInfo m_upgradeInfo;
    public Action<ShopItem> onItemUpgrade;

    public string itemName
    {
        get {
            // The tier is one-based, so tier 1 reads index 0; an index outside the array gives an
            // empty string.
            int index = tier - 1;
            if( index >= 0 && index < m_upgradeInfo.names.Length ) {
                return m_upgradeInfo.names[ index ];
            }

            return string.Empty;
        }
    }
    public string description
    {
        get {
            int index = tier - 1;
            if( index >= 0 && index < m_upgradeInfo.descriptions.Length ) {
                return m_upgradeInfo.descriptions[ index ];
            }

            return string.Empty;
        }
    }
    public int price
    {
        get {
            int index = tier - 1;
            if( index >= 0 && index < m_upgradeInfo.costs.Length ) {
                return m_upgradeInfo.costs[ index ];
            }

            return 0;
        }
    }
    public float duration
    {
        get {
            int index = tier - 1;
            if( index >= 0 && index < m_upgradeInfo.durations.Length ) {
                return m_upgradeInfo.durations[ index ];
            }

            return 0f;
        }
    }

    public int tier
    {
        get { return m_tier; }
        // Clamped, so tier++ at TIER_COUNT leaves the tier unchanged.
        set { m_tier = Mathf.Clamp( value, 1, UpgradeInfo.TIER_COUNT ); }
    }

	public bool fullUpgrade {
		get {
			return m_tier == UpgradeInfo.TIER_COUNT;
		}
	}

	public void Init( ItemData.ItemType _itemType ) {

		itemType = _itemType;
		m_upgradeInfo = Singleton<UpgradeDb>.instance.GetUpgradeInfo( itemType );
    }

    public bool Upgrade()
    {
        if( null != onItemUpgrade ) {
            // The callback runs before the increment, so it sees the old tier.
            onItemUpgrade( this );
        }
        tier++;
        return true;
    }

    public int CompareTo( object _rhs )
    {
        if( _rhs == null ) {
            return 1;
        }
        // A null comparand sorts before this item; a comparand that is not a ShopItem throws
        // InvalidCastException.
        return itemType.CompareTo( ( ( ShopItem )_rhs ).itemType );
    }
}
