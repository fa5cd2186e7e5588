using UnityEngine;
using ZenvaVio;

/// <summary>
/// Keeps the camera at its offset from the target every frame.
/// </summary>
public class CameraFollow : CustomBehaviour {
	public Transform target;

	[SerializeField]
	private Vector3 m_offset = Vector3.zero;

	private void LateUpdate() {
		if (null != target) {
			cachedTransform.position = target.position + m_offset;
		}
	}
}
