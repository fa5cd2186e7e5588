/*
 * Places obstacle instances for level configurations and recycles them through per-prefab pools.
 * AddObjectConfiguration parents any moving objects under the obstacle root, then for each
 * configured obstacle takes a pooled instance of its prefab or instantiates a new one, positions
 * it, activates it and stamps the time. Stash hides and deactivates an instance and returns it to
 * its pool, and purged instances are dropped from their pool. Collisions are forwarded to
 * onPlayerHitObstacle listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZenvaVio;

public class ObstacleManager : LevelObjectManager<ObstacleManager>
{
	[SerializeField]
	private int						m_maxInstance = 60;

	private GameObject				m_objectRoot;
	private Dictionary<int, List<LevelObject>> m_instancePool = new Dictionary<int, List<LevelObject>>();
	private Dictionary<int, int>	m_instanceCount = new Dictionary<int, int>();

	public Action<Obstacle, Player>	onPlayerHitObstacle; // Listen to this.

	public void AddObjectConfiguration(ObjectConfiguration config, Transform levelRoot, MovingObject[] movingObjects)
	{
		Transform objectRoot = m_objectRoot.transform;

		if (null != movingObjects)
		{
			for (int i = 0; i < movingObjects.Length; ++i)
			{
				movingObjects[i].cachedTransform.parent = objectRoot;
			}
		}

		for (int i =0; i < config.ObjectCount; ++i)
		{
			LevelObject prefab = config.m_obstacles[i].m_prefab;

			List<LevelObject> pool;
			// Pools are keyed by the prefab's hash code, which is stored on each instance so Stash
			// and OnItemPurged can find its pool.
			int hash = prefab.GetHashCode();
			if (!m_instancePool.TryGetValue(hash, out pool))
			{
				pool = new List<LevelObject>();
				m_instancePool.Add(hash, pool);
				m_instanceCount.Add(hash, 0);
			}

			LevelObject instance;
			if (0 == pool.Count)
			{
				int instanceCount = m_instanceCount[hash];

				instance = GameObject.Instantiate(prefab) as LevelObject;
				instance.name = prefab.name + "_" + instanceCount;
				instance.prefabHashID = hash;
				instance.playerCollisionCallback += OnPlayerCollide;
				instance.transform.parent = objectRoot;

				m_instanceCount[hash] = instanceCount + 1;
				
				// With the default of 60, creating the 61st instance first purges one hidden
				// instance if any exists; if none is hidden, the list grows past the limit.
				if (objectInstances.Count >= m_maxInstance)
				{
					PurgeLessUsedInstances();
				}

				objectInstances.Add(instance);
			}
			else
			{
				instance = pool[0];
				pool.RemoveAt(0);
			}

			// A negative index positions the obstacle against levelRoot; otherwise it is parented
			// to that moving object and positioned with a null root.
			if (config.m_obstacles[i].m_movingParentIndex < 0)
			{
				config.SetInstancePosition(instance, i, levelRoot);
			}
			else
			{
				instance.cachedTransform.parent = movingObjects[config.m_obstacles[i].m_movingParentIndex].cachedTransform;
				config.SetInstancePosition(instance, i, null);
			}

			if (null != instance)
			{
				instance.gameObject.SetActive(true);
				instance.Show();
				
				// Purging compares this real-time stamp of the last placement.
				instance.timeStamp = Time.realtimeSinceStartup;
			}
		}
	}

	/// <summary>
	/// Keeps a purged instance, which is about to be destroyed, from being handed out of its pool
	/// again.
	/// </summary>
	protected override void OnItemPurged(LevelObject _instance)
	{
		List<LevelObject> pool;
		int hash = _instance.prefabHashID;
		if (m_instancePool.TryGetValue(hash, out pool))
		{
			pool.Remove(_instance);
		}
	}

	private void Awake()
	{
		// AddObjectConfiguration and Stash both use this root, so it must exist before either is
		// called.
		m_objectRoot = new GameObject("_Obstacle");
		m_objectRoot.isStatic = true;
	}

	private void OnPlayerCollide(LevelObject _obstacle, Player _player)
	{
		if (null != onPlayerHitObstacle)
		{
			onPlayerHitObstacle(_obstacle as Obstacle, _player);
		}
	}

	public override void Stash(LevelObject _object)
	{
		base.Stash (_object);
		Obstacle obs = _object as Obstacle;
		obs.gameObject.SetActive(false);
		obs.cachedTransform.parent = m_objectRoot.transform;
	
		// The indexer throws when no pool exists for the hash, so only instances created by
		// AddObjectConfiguration can be stashed; the Contains check keeps a repeated Stash from
		// pooling an instance twice.
		List<LevelObject> pool = m_instancePool[_object.prefabHashID];
		if (!pool.Contains(_object))
		{
			pool.Add(_object);
		}
	}

	public void Clear(float _clearDistance)
	{
		foreach (LevelObject obs in objectInstances)
		{
			// Every instance at or behind z = _clearDistance is stashed, whether active or not.
			if (obs.cachedTransform.position.z <= _clearDistance)
			{
				Stash(obs);
			}
		}
	}

	// Clear every single level object.
	public void Clear()
	{
		foreach (LevelObject obs in objectInstances)
		{
			Stash(obs);
		}

		// Moving objects, parented under the obstacle root, are destroyed, not pooled.
		MovingObject[] movingObjects = m_objectRoot.GetComponentsInChildren<MovingObject>();
		foreach (MovingObject movingObject in movingObjects)
		{
			Destroy(movingObject.gameObject);
		}
	}
}
