/*
 * Camera singleton that exposes the CameraFollow component required on its object, cached on wake.
 */
using UnityEngine;
using ZenvaVio;

[RequireComponent(typeof(CameraFollow))]
public class GamePlayCamera : SingletonBehaviour<GamePlayCamera> {
	private CameraFollow m_cameraFollow;

	public CameraFollow cameraFollow {
		get {
			return m_cameraFollow;
		}
	}

	private void Awake() {
		m_cameraFollow = gameObject.GetComponent<CameraFollow>();
	}
}
