using UnityEngine;
using System;
using System.Collections.Generic;
using ZenvaVio;

/// <summary>
/// Pools coin objects and feeds them queued positions once the player comes within reach; ground
/// and flying positions are kept in separate queues.
/// </summary>
public class CoinManager : LevelObjectManager<CoinManager>
{
	/// <summary>
	/// Returning true tells PlaceCoin that the listener used this position, so no coin is placed
	/// there and the coin stays in the pool.
	/// </summary>
	public delegate bool CoinPlaceCallback (Coin _coin, CoinPos _pos);

	public struct CoinPos
	{
		public Vector3 pos;
		/// <summary>
		/// When set, pos is local to this object's transform rather than world space.
		/// </summary>
		public MovingObject movingObject;
	}


	[SerializeField]
	private Coin    m_coinPrefab;
	[SerializeField]
	private int 	m_coinPoolSize = 50;
	[SerializeField]
	private float	m_coinRotationRate = 3f;
	[SerializeField]
	private float	m_coinClipDistance = 40f; // The distance ahead of the player within which pending coin positions are dropped.
	[SerializeField]
	private Vector3	m_coinStartPos = new Vector3(0f, -1000f, 0f);


	private Player						m_player;
	private GameObject					m_coinRoot;
	private Queue<Coin> 				m_coinPool = new Queue<Coin>();

	private Queue<CoinPos>				m_coinPositions = new Queue<CoinPos>();
	private Queue<CoinPos>				m_flyingCoinPositions = new Queue<CoinPos>();

	// CoinManager will not actually use this callback, but only gets the collection of all delegate functions attached to it.
	private CoinPlaceCallback 			m_coinPlaceCallback;
	/// <summary>
	/// Cached invocation list so PlaceCoin can stop at the first listener that claims a position;
	/// only refreshed when a non-null delegate is assigned.
	/// </summary>
	private Delegate[]					m_coinCallbackListeners;

	public CoinPlaceCallback coinPlaceCallback
	{
		get { return m_coinPlaceCallback; }
		set
		{
			m_coinPlaceCallback = value;
			if (value != null)
			{
				m_coinCallbackListeners = this.m_coinPlaceCallback.GetInvocationList();
			}
		}
	}

	private Queue<CoinPos> coinPositions
	{
		// The active queue follows the player's flying state, so placing and clearing only ever
		// touch one queue at a time.
		get { return player.isFlying ? m_flyingCoinPositions : m_coinPositions; }
	}

	private Player player
	{
		get
		{
			if (null == m_player)
			{
				m_player = GameController.instance.player;
			}
			return m_player;
		}
	}

	public Action<Coin>	onPlayerCollectCoin;


	private void Awake()
	{
		InstantiateCoins();

		Messenger.Register(GamePlayMessage.PLAYER_FLYING, OnPlayerFly);
		Messenger.Register(GamePlayMessage.PLAYER_LANDING, OnPlayerLand);
	}

	private void OnDestroy()
	{
		Messenger.Unregister(GamePlayMessage.PLAYER_FLYING, OnPlayerFly);
		Messenger.Unregister(GamePlayMessage.PLAYER_LANDING, OnPlayerLand);
	}


	private void OnPlayerFly()
	{
		// All the coin positions closer than the clip distance ahead of the player will be clipped away.
		float clipZ = player.cachedTransform.position.z + m_coinClipDistance; 

		while (m_flyingCoinPositions.Count > 0)
		{
			CoinPos next = m_flyingCoinPositions.Peek();
			if (next.pos.z < clipZ)
			{
				m_flyingCoinPositions.Dequeue();
			}
			else
			{
				break;
			}
		}
	}

	private void OnPlayerLand()
	{
		// Same trim on the ground queue when landing, so coins are not dropped right in front of
		// the player.
		float clipZ = player.cachedTransform.position.z + m_coinClipDistance; 

		while (m_coinPositions.Count > 0)
		{
			CoinPos next = m_coinPositions.Peek();
			if (next.pos.z < clipZ)
			{
				m_coinPositions.Dequeue();
			}
			else
			{
				break;
			}
		}
	}

	private void InstantiateCoins()
	{
		if (null == m_coinPrefab)
		{
			return;
		}

		// We do not expect coins to move around as individual object during game play,
		// but we wish to be able to tweak some of their start up behaviour at runtime for debug purposes.
		// So I choose to pool them instead of instantiate them.
		m_coinRoot = new GameObject("_Coin");
		for (int i = 0; i < m_coinPoolSize; ++i)
		{
			Coin coin = GameObject.Instantiate(m_coinPrefab, m_coinStartPos, Quaternion.identity) as Coin;
			// Names are numbered by the count of instances added so far, giving Coin0, Coin1 and
			// so on.
			coin.name = "Coin" + objectInstances.Count;
			coin.playerCollisionCallback += OnPlayerCollectCoin;
			coin.cachedTransform.parent = m_coinRoot.transform;
			objectInstances.Add(coin);

			m_coinPool.Enqueue(coin);
		}
	}
		
	// Here I choose to fetch coin from the pool upon game play quota updating
	// instead of fetch it from the pool on the spot once we have been given all the transforms of the pos.
	// This coin placement can be considered as a late-binding process, however I choose not to use C#4.0 keyword dynamic to achieve it.
	private bool PlaceCoin(Coin _coin)
	{
		// We look at the coining positions at front one at a time.
		// If it has fallen into the frustum provided by the camera
		// then it will be pulled from the pool and find its spot.
		CoinPos pos = coinPositions.Peek();
		// Positions more than 80 units ahead of the player wait in the queue; the coin is placed
		// in a later frame.
		float frustumEnd = player.cachedTransform.position.z + 80f;
		if (pos.pos.z > frustumEnd)
		{
			return false;
		}

		// The position is consumed before the listeners run, so a claimed position is gone even
		// though no coin was placed.
		coinPositions.Dequeue();

		if (null != coinPlaceCallback)
		{
			// display, process coins, etc...
			for (int i = 0; i < m_coinCallbackListeners.Length; ++i)
			{
				CoinPlaceCallback callback = m_coinCallbackListeners[i] as CoinPlaceCallback;
				if (callback(_coin, pos))
				{
					return false;
				}
			}
		}

		if (null != pos.movingObject)
		{
			// Local position here, since the stored pos was converted into the moving object's
			// space when queued.
			_coin.cachedTransform.parent = pos.movingObject.transform;
			_coin.cachedTransform.localPosition = pos.pos;
		}
		else
		{
			_coin.cachedTransform.position = pos.pos;
			_coin.transform.parent = m_coinRoot.transform;
		}

		_coin.gameObject.SetActive(true);
		_coin.Show();

		// Homing starts off on every placement so a recycled coin does not carry over the previous
		// pull toward the player.
		_coin.GetComponent<Homing>().enabled = false;

		ObjectRotation rotate = _coin.GetComponentInChildren<ObjectRotation>();

		if (null != rotate)
		{
			// The start angle comes from z, so neighbouring coins are out of phase. At z 50 and
			// rate 3, 150 wraps to 150 degrees.
			float startAngle = Mathf.Repeat(_coin.cachedTransform.position.z * m_coinRotationRate, 360);
			rotate.BeginRotate(startAngle);
		}
		return true;
	}

	private void OnPlayerCollectCoin(LevelObject _coin, Player _player)
	{
		Coin coin = _coin as Coin;
		Stash(coin);

		if (null != onPlayerCollectCoin)
		{
			onPlayerCollectCoin(coin);
		}
	}

	public override void Stash (LevelObject _object)
	{
		base.Stash (_object);
		Coin c = _object as Coin;
		// Contains guards against queuing the same coin twice when Stash is reached from both
		// collection and camera pass.
		if (!m_coinPool.Contains(c))
		{
			m_coinPool.Enqueue(c);
		}
	}

	/// <summary>
	/// Stashes coins and drops queued positions at or behind the given z; the position trim works
	/// only on the active queue.
	/// </summary>
	public void Clear(float _clearDistance)
	{
		foreach (Coin c in objectInstances)
		{
			if (c.cachedTransform.position.z <= _clearDistance)
			{
				Stash(c);
			}
		}

		while (coinPositions.Count > 0)
		{
			CoinPos next = coinPositions.Peek();
			if (next.pos.z <= _clearDistance)
			{
				coinPositions.Dequeue();
			}
			else
			{
				break;
			}
		}
	}

	public void Reset()
	{
		// Every instance goes back to the pool whatever its state, and the position queues and
		// listeners are emptied.
		m_coinPool.Clear();
		m_coinPositions.Clear();
		m_flyingCoinPositions.Clear ();

		coinPlaceCallback = null;

		foreach (LevelObject c in objectInstances)
		{
			m_coinPool.Enqueue(c as Coin);
		}
	}

	private void FlushCoinPool()
	{
		// Check coin position queue and the object pool every update.
		while (m_coinPool.Count > 0
			&& coinPositions.Count > 0)
		{
			Coin coin = m_coinPool.Peek();
			// The pool head is only dequeued after a successful placement, so a deferred or
			// claimed position never loses a coin.
			if (!PlaceCoin(coin))
			{
				// The object is waiting for the right frame to display,
				// the pooled object is only dequeued once PlaceCoin() succeeds.
				break;
			}
			m_coinPool.Dequeue();
		}
	}

	public void AddCoinConfiguration(ObjectConfiguration config, float startZ, float length, MovingObject[] movingObjects)
	{
		ObjectConfiguration.CoinEnumerator coinEnum = config.EnumerateCoinPosition(startZ, length);

		while (coinEnum.MoveNext())
		{

			CoinPos cpos;

			cpos.pos = coinEnum.Current;
			cpos.movingObject = null;

			// The moving object can be specified to be any member of the group.
			if (0 <= coinEnum.MovingObjectIndex)
			{
				cpos.movingObject = movingObjects[coinEnum.MovingObjectIndex];
				// Converted into the moving object's local space at queue time, so the coin
				// follows that object once parented.
				cpos.pos = cpos.movingObject.cachedTransform.InverseTransformPoint(cpos.pos);
			}

			m_coinPositions.Enqueue(cpos);
		}
	}

	public void AddFlyingCoinConfiguration(ObjectConfiguration config, float startZ, float length)
	{
		if (null == config)
		{
			Debug.LogWarning("[CoinManager.AddFlyingCoinConfiguration] Cannot add null configuration.");
			return;
		}

		ObjectConfiguration.CoinEnumerator coinEnum = config.EnumerateCoinPosition(startZ, length);

		while (coinEnum.MoveNext())
		{
			CoinPos cpos;
			cpos.pos = coinEnum.Current;
			cpos.movingObject = null;
			m_flyingCoinPositions.Enqueue(cpos);
		}
	}


	// Call it just before updating so as to have all the position flushed to the level object manager.
	protected override void Update()
	{
		base.Update();
		FlushCoinPool();
	}

}
