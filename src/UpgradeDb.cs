using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One item type's seven tiers: name and description localization keys, the price of the upgrade
/// from that tier, and the effect duration in seconds.
/// </summary>
public class UpgradeInfo
{
	public const int TIER_COUNT = 7;

	public string[]	names = new string[TIER_COUNT];
	public string[]	descriptions = new string[TIER_COUNT];
	public int[]	costs = new int[TIER_COUNT];
	public float[]	durations = new float[TIER_COUNT];
}

/// <summary>
/// Item upgrades. Data/Upgrades.csv: type,tier,name key,description key,cost,duration.
/// </summary>
public class UpgradeDb
{
	private Dictionary<ItemData.ItemType, UpgradeInfo>	m_infos = new Dictionary<ItemData.ItemType, UpgradeInfo>();

	public UpgradeDb()
	{
		foreach (string[] row in Database.ReadTable("Upgrades.csv"))
		{
			ItemData.ItemType type = (ItemData.ItemType)Enum.Parse(typeof(ItemData.ItemType), row[0]);
			UpgradeInfo info;
			if (!m_infos.TryGetValue(type, out info))
			{
				info = new UpgradeInfo();
				m_infos.Add(type, info);
			}

			int index = int.Parse(row[1]) - 1;
			info.names[index] = row[2];
			info.descriptions[index] = row[3];
			info.costs[index] = int.Parse(row[4]);
			info.durations[index] = float.Parse(row[5], CultureInfo.InvariantCulture);
		}
	}

	public UpgradeInfo GetUpgradeInfo(ItemData.ItemType _itemType)
	{
		return m_infos[_itemType];
	}
}
