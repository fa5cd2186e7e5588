/*
 * Creates the gameplay manager singletons once, under a shared _GamePlay root, and then snapshots
 * the persistent player data. If the root already exists, the whole setup is skipped. Each manager
 * is also skipped when its prefab is unset or an instance already exists.
 */
using UnityEngine;
using ZenvaVio;

public class GamePlayInit : MonoBehaviour {
	[SerializeField]
	private CoinManager		m_coinManagerPrefab;
	[SerializeField]
	private ItemManager		m_itemManagerPrefab;
	[SerializeField]
	private LevelManager	m_levelManagerPrefab;
	[SerializeField]
	private ObstacleManager m_obstacleManagerPrefab;

	private void Awake() {
		if (GameObject.Find("_GamePlay") != null) {
			return;
		}
		
		GameObject root = new GameObject("_GamePlay");

		InstantiateSingleon(m_coinManagerPrefab,	root);
		InstantiateSingleon(m_itemManagerPrefab,	root);
		InstantiateSingleon(m_levelManagerPrefab,	root);
		InstantiateSingleon(m_obstacleManagerPrefab,root);

		// The snapshot is taken only if the persistent data singleton already exists.
		if (null != PlayerPersistantData.instance) {
			PlayerPersistantData.instance.CopyPlayerDataToPrevData();
		}
	}

	private void InstantiateSingleon<T>(SingletonBehaviour<T> _prefab, GameObject _root) where T : MonoBehaviour {
		if (null == _prefab || null != SingletonBehaviour<T>.instance) {
			return;
		}
		
		T instance = SingletonBehaviour<T>.GetInstanceOrCreate(_prefab);
		if (null != instance) {
			instance.transform.parent = _root.transform;
		}
	}
}
