using UnityEngine;
using ZenvaVio;

/// <summary>
/// A track object moving at its own velocity and carrying the obstacles and coins parented to it.
/// Once the camera is m_removeDistance past it, it lets go of them and destroys itself.
/// </summary>
public class MovingObject : CustomBehaviour {
	[SerializeField]
	private Vector3 m_velocity = Vector3.zero;
	[SerializeField]
	private float m_removeDistance = 20f;

	private void Update() {
		cachedTransform.position += m_velocity * Time.deltaTime;

		GamePlayCamera gamePlayCamera = GamePlayCamera.instance;
		if (null != gamePlayCamera && gamePlayCamera.cachedTransform.position.z > cachedTransform.position.z + m_removeDistance) {
			foreach (LevelObject levelObject in GetComponentsInChildren<LevelObject>()) {
				levelObject.cachedTransform.parent = null;
			}
			Destroy(gameObject);
		}
	}
}
