/// <summary>
/// One item's type, upgrade tier and effect length in seconds.
/// </summary>
[System.Serializable]
public class ItemData
{
	public enum ItemType
	{
		NONE = -1,
		GLIDER,
		MAGNET,
		SHOES,
		SOCKS,
		VEST,
		__MAX__
	}

	public ItemType	itemType = ItemType.NONE;
	public int		tier;
	public float	effectDuration;
}
