using System.Collections.Generic;
using UnityEngine;
using ZenvaVio;

/// <summary>
/// Lays stretches of track from configuration prefabs (each with a Floor giving its length) one
/// after another up to m_buildDistance ahead of the player, hands their coins and obstacles to the
/// managers, and destroys the stretches the camera has passed.
/// </summary>
public class LevelManager : SingletonBehaviour<LevelManager> {
	[SerializeField]
	private ObjectConfiguration m_firstConfiguration;
	[SerializeField]
	private ObjectConfiguration[] m_configurations;
	[SerializeField]
	private ObjectConfiguration[] m_flyingCoinConfigurations;
	[SerializeField]
	private float m_startZ = -10f;
	[SerializeField]
	private float m_buildDistance = 150f;

	private float m_nextZ;
	private Queue<Floor> m_stretches = new Queue<Floor>();

	private void Start() {
		m_nextZ = m_startZ;

		// ItemManager is offered each coin spot first, then the kick-off ball.
		CoinManager coinManager = CoinManager.instance;
		if (null != ItemManager.instance) {
			coinManager.coinPlaceCallback += ItemManager.instance.OnCoinPlace;
		}
		if (null != KickOffBonusManager.instance) {
			coinManager.coinPlaceCallback += KickOffBonusManager.instance.OnCoinPlace;
		}

		if (null != m_firstConfiguration) {
			AddStretch(m_firstConfiguration);
		}
	}

	private void Update() {
		float buildEnd = GameController.instance.player.cachedTransform.position.z + m_buildDistance;
		while (m_nextZ < buildEnd) {
			AddStretch(m_configurations.GetRandomItem() as ObjectConfiguration);
		}

		GamePlayCamera gamePlayCamera = GamePlayCamera.instance;
		while (null != gamePlayCamera && m_stretches.Count > 0
			&& m_stretches.Peek().cachedTransform.position.z + m_stretches.Peek().totalLength < gamePlayCamera.cachedTransform.position.z) {
			Destroy(m_stretches.Dequeue().gameObject);
		}
	}

	private void AddStretch(ObjectConfiguration _prefab) {
		ObjectConfiguration config = Instantiate(_prefab, new Vector3(0f, 0f, m_nextZ), Quaternion.identity) as ObjectConfiguration;
		Floor floor = config.GetComponent<Floor>();
		float length = floor.totalLength;
		MovingObject[] movingObjects = config.GetComponentsInChildren<MovingObject>();

		// Coins first: the obstacle manager takes the moving objects, and their coins, out of the stretch.
		CoinManager.instance.AddCoinConfiguration(config, m_nextZ, length, movingObjects);
		if (m_flyingCoinConfigurations.Length > 0) {
			CoinManager.instance.AddFlyingCoinConfiguration(m_flyingCoinConfigurations.GetRandomItem() as ObjectConfiguration, m_nextZ, length);
		}
		ObstacleManager.instance.AddObjectConfiguration(config, config.cachedTransform, movingObjects);

		m_stretches.Enqueue(floor);
		m_nextZ += length;
	}
}
