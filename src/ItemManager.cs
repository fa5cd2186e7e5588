/*
 * Spawns power-up items along the level and runs their effects when the player collects them.
 * Start builds one ItemData and one hidden, pooled instance per item type from saved upgrade
 * tiers, then picks the z distance for the first item. When OnCoinPlace is used as a coin place
 * callback, a coin position past that distance is given to a random item instead. A pickup enables
 * the matching behaviour, stashes the item and notifies listeners; a coroutine raises the near-end
 * warning, and the behaviour's stop event rolls the next spawn distance.
 */
using System;
using System.Collections;
using UnityEngine;
using ZenvaVio;

public class ItemManager : LevelObjectManager<ItemManager>
{
	[SerializeField]
	private float			m_itemEffectWarningTime = 3f;
	[SerializeField]
	private float			m_minItemDistance = 300;
	[SerializeField]
	private float			m_maxItemDistance = 400;
	[SerializeField]
	private Item[]			m_itemPrefabs;

	private float			m_nextItemPosition = 0f;

	/// <summary>
	/// Indexed by item type value and filled in Start from the player's saved tier for each type.
	/// </summary>
	private ItemData[]		m_itemData = new ItemData[(int)ItemData.ItemType.__MAX__];
	private Item			m_currentItem;
	private Item			m_prevItem;
	/// <summary>
	/// Filled from components on this same GameObject; a missing component leaves a null entry, and
	/// pickups of that type then enable no effect.
	/// </summary>
	private ItemBehaviour[] m_itemBehaviours = new ItemBehaviour[(int)ItemData.ItemType.__MAX__];

	public Action<ItemData>		onPlayerPickupItem;
	public Action<ItemData>		onEffectStop;
	public Action<ItemData, float>	onEffectAlmostStop;

	/// <summary>
	/// Set on pickup and cleared when the behaviour reports the effect stopped; while it is set, no
	/// new item spawns.
	/// </summary>
	private bool					m_itemEffectOn;
	private GameObject				m_objectRoot;
	private Player					m_player;


	private void Awake()
	{
		m_itemBehaviours[(int)ItemData.ItemType.GLIDER]	= gameObject.GetComponent<GliderItemBehaviour>();
		m_itemBehaviours[(int)ItemData.ItemType.MAGNET]	= gameObject.GetComponent<MagnetItemBehaviour>();
		m_itemBehaviours[(int)ItemData.ItemType.SOCKS]	= gameObject.GetComponent<SocksItemBehaviour>();
		m_itemBehaviours[(int)ItemData.ItemType.SHOES]	= gameObject.GetComponent<ShoesItemBehaviour>();
		m_itemBehaviours[(int)ItemData.ItemType.VEST]	= gameObject.GetComponent<VestItemBehaviour>();
	}

	private IEnumerator Start()
	{
		// Waits one frame at a time until the persistent data singleton exists, so tiers are read
		// only after it is created.
		while (null == PlayerPersistantData.instance)
		{
			yield return null;
		}

		PlayerPersistantData playerInfo = PlayerPersistantData.instance;

		// Reloads when the upgrades are missing or their count differs from the number of item
		// types, because the loop below indexes them by type.
		if (null == playerInfo.itemUpgrades
			|| playerInfo.itemUpgrades.Length != (int)ItemData.ItemType.__MAX__)
		{
			playerInfo.Load();
		}

		UpgradeDb itemUpgradeDb = Singleton<UpgradeDb>.instance;
		
		for(int i = 0; i < m_itemBehaviours.Length; ++i)
		{
			ItemData.ItemType itemType = (ItemData.ItemType)i;
			UpgradeInfo itemUpgradeInfo = itemUpgradeDb.GetUpgradeInfo(itemType);

			m_itemData[i] = new ItemData();
			m_itemData[i].itemType = itemType;
			m_itemData[i].tier = playerInfo.itemUpgrades[i];
			// Tiers are 1-based here: tier 1 reads durations[0], tier 3 reads durations[2].
			m_itemData[i].effectDuration = itemUpgradeInfo.durations[m_itemData[i].tier - 1];
		}

		m_objectRoot = new GameObject("_Item");
		m_objectRoot.isStatic = true;

		// Instances are added in type order, so objectInstances[i] is the item for type i, which
		// CreateItem relies on.
		for(int i = 0; i < m_itemBehaviours.Length; ++i)
		{
			Item item = Instantiate(m_itemPrefabs[i]) as Item;
			item.data = m_itemData[i];
			item.playerCollisionCallback += OnPlayerCollectItem;
			item.cachedTransform.parent = m_objectRoot.transform;
			item.Hide();
			item.gameObject.SetActive(false);

			objectInstances.Add(item);
		}

		// With the defaults, the first item is due somewhere between z = 300 and z = 400.
		RandomItemPosition(0.0f);
	}


	/// <summary>
	/// Reuses the one pooled instance of the type, so calling it again for the same type moves that
	/// same instance.
	/// </summary>
	public Item CreateItem(ItemData.ItemType _itemType, Vector3 _position)
	{
		int index = (int)_itemType;
		if (index < 0 || index >= objectInstances.Count
			|| m_itemPrefabs == null
			|| index >= m_itemPrefabs.Length)
		{
			return null;
		}

		if (null == m_itemData[index]
			|| m_itemData[index].itemType == ItemData.ItemType.NONE)
		{
			Debug.LogWarning("m_itemData has not yet been initialised.");
			return null;
		}

		Item item = objectInstances[index] as Item;

		item.cachedTransform.position = _position;

		item.Show();
		item.gameObject.SetActive(true);

		// The item is remembered so the next CreateRandomItem can avoid repeating its type.
		m_prevItem = item;
		m_currentItem = item;

		return item;
	}

	public Item CreateRandomItem(Vector3 _position)
	{
		ItemData.ItemType itemType = ItemData.ItemType.NONE;

		const int kMaxTest = 10;

		for (int i = 0; i < kMaxTest; ++i)
		{
			// The integer overload excludes its upper bound, so only types 0 to __MAX__ - 1 are
			// drawn.
			itemType = (ItemData.ItemType)UnityEngine.Random.Range(0, (int)ItemData.ItemType.__MAX__);
			if(null == m_prevItem || itemType != m_prevItem.data.itemType)
			{
				break;
			}
		}

		return CreateItem(itemType, _position);
	}

	private void RandomItemPosition(float _currentPos)
	{
		// The float overload includes both ends; a player at z = 1000 gets the next item due
		// between 1300 and 1400 with the defaults.
		m_nextItemPosition = _currentPos + UnityEngine.Random.Range(m_minItemDistance, m_maxItemDistance);
	}

	/// <summary>
	/// The next distance is rolled from where the current item was when the camera passed it,
	/// whether or not it was collected.
	/// </summary>
	protected override void OnCameraPass(LevelObject _object)
	{
		if (_object == m_currentItem)
		{
			RandomItemPosition(_object.cachedTransform.position.z);
		}
		base.OnCameraPass(_object);
	}

	public override void Stash(LevelObject _object)
	{
		base.Stash(_object);
		// Re-parenting under the item root detaches the current item from any moving object it was
		// attached to.
		if (_object == m_currentItem)
		{
			_object.cachedTransform.parent = m_objectRoot.transform;
			_object.gameObject.SetActive(false);
			m_currentItem = null;
		}
	}


	/// <summary>
	/// Returning true claims the coin position, so CoinManager places no coin there.
	/// </summary>
	public bool OnCoinPlace(Coin _coin, CoinManager.CoinPos _coinPos)
	{
		// Do not create new item until current item effect is off, and we are currently out of positional reach for item.
		if (m_itemEffectOn || null != m_currentItem
			|| null != _coinPos.movingObject
			|| _coinPos.pos.z < m_nextItemPosition)
		{
			return false;
		}
		
		Item createdItem = CreateRandomItem(_coinPos.pos);
		if (null != _coinPos.movingObject)
		{
			createdItem.cachedTransform.parent = _coinPos.movingObject.transform;
		}

		if (null != createdItem) 
		{
			createdItem.Show();
			return true;
		}
		return false;
	}


	private void OnPlayerCollectItem(LevelObject _object, Player _player)
	{
		// Remembered so OnItemEffectStop can measure the next spawn distance from this player.
		if (m_player != _player)
		{
			m_player = _player;
		}

		Debug.Log(_player + " has picked up item: " + _object);

		m_itemEffectOn = true;

		Item item = _object as Item;

		ItemBehaviour itemBehaviour = m_itemBehaviours[(int)item.data.itemType];
		if (null != itemBehaviour)
		{
			itemBehaviour.EnableEffect(item.data, _player);
			// Removed first, so later pickups of the same type run OnItemEffectStop once.
			itemBehaviour.onEffectStop -= OnItemEffectStop;
			itemBehaviour.onEffectStop += OnItemEffectStop;
		}

		// Stashing clears m_currentItem, but m_itemEffectOn still blocks new spawns until the
		// effect stops.
		Stash(item);

		if (null != onPlayerPickupItem)
		{
			onPlayerPickupItem(item.data);
		}

		// A 10-second effect warns after 7 seconds with the default warning time of 3.
		StartCoroutine(DelayWarning(item.data));
	}
	
	private void OnItemEffectStop(ItemData _item)
	{
		m_itemEffectOn = false;
		m_currentItem = null;
		RandomItemPosition(m_player.cachedTransform.position.z);
		if (null != onEffectStop)
		{
			onEffectStop(_item);
		}
	}

	private IEnumerator DelayWarning(ItemData _item)
	{
		yield return new WaitForSeconds(_item.effectDuration - m_itemEffectWarningTime);
		if (m_itemEffectOn && null != onEffectAlmostStop)
		{
			onEffectAlmostStop(_item, m_itemEffectWarningTime);
		}
	}
}
