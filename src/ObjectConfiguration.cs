using System;
using UnityEngine;
using ZenvaVio;

/// <summary>
/// The layout of a stretch of track: obstacles placed relative to the stretch or to one of its
/// MovingObject children, and coins given by its CoinIndex children: row along z (m_rowLength
/// apart), lane along x and a CoinHeight height. A coin under a MovingObject child rides on it.
/// </summary>
public class ObjectConfiguration : CustomBehaviour {
	[Serializable]
	public class ObjectPlacement {
		public LevelObject m_prefab;
		public Vector3 m_position;
		/// <summary>
		/// Index among the stretch's MovingObject children; below 0 the obstacle stands still.
		/// </summary>
		public int m_movingParentIndex = -1;
	}

	public ObjectPlacement[] m_obstacles;
	public CoinHeight m_coinHeight;
	public float m_rowLength = 2f;

	public int ObjectCount {
		get {
			return m_obstacles.Length;
		}
	}

	/// <summary>
	/// Places the obstacle relative to the level root, or at its local position without one.
	/// </summary>
	public void SetInstancePosition(LevelObject _instance, int _index, Transform _levelRoot) {
		if (null == _levelRoot) {
			_instance.cachedTransform.localPosition = m_obstacles[_index].m_position;
		} else {
			_instance.cachedTransform.position = _levelRoot.position + m_obstacles[_index].m_position;
		}
	}

	public CoinEnumerator EnumerateCoinPosition(float _startZ, float _length) {
		return new CoinEnumerator(this, _startZ, _length);
	}

	/// <summary>
	/// World positions of the coins from _startZ, nearest first, up to _length.
	/// </summary>
	public class CoinEnumerator {
		private ObjectConfiguration m_config;
		private CoinIndex[] m_coins;
		private MovingObject[] m_movingObjects;
		private float m_startZ;
		private float m_endZ;
		private int m_next;

		public Vector3 Current { get; private set; }
		public int MovingObjectIndex { get; private set; }

		public CoinEnumerator(ObjectConfiguration _config, float _startZ, float _length) {
			m_config = _config;
			m_coins = _config.GetComponentsInChildren<CoinIndex>();
			Array.Sort(m_coins, (a, b) => a.m_row - b.m_row);
			m_movingObjects = _config.GetComponentsInChildren<MovingObject>();
			m_startZ = _startZ;
			m_endZ = _startZ + _length;
		}

		public bool MoveNext() {
			if (m_next >= m_coins.Length) {
				return false;
			}
			CoinIndex coin = m_coins[m_next++];
			float z = m_startZ + coin.m_row * m_config.m_rowLength;
			if (z >= m_endZ) {
				return false;
			}

			Current = new Vector3(Lane.POSITIONS[coin.m_lane], m_config.m_coinHeight.GetHeight(coin.m_jumpLoc, coin.m_jumpIndex), z);
			MovingObjectIndex = -1;
			for (Transform parent = coin.cachedTransform.parent; null != parent && MovingObjectIndex < 0; parent = parent.parent) {
				MovingObjectIndex = Array.IndexOf(m_movingObjects, parent.GetComponent<MovingObject>());
			}
			return true;
		}
	}
}
