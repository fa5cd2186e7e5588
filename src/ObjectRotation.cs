using UnityEngine;
using ZenvaVio;

/// <summary>
/// Spins its object about y at m_speed degrees per second.
/// </summary>
public class ObjectRotation : CustomBehaviour {
	[SerializeField]
	private float m_speed = 180f;

	private float m_angle;

	public void BeginRotate(float _startAngle) {
		m_angle = _startAngle;
		cachedTransform.rotation = Quaternion.Euler(0f, m_angle, 0f);
	}

	private void Update() {
		m_angle = Mathf.Repeat(m_angle + m_speed * Time.deltaTime, 360f);
		cachedTransform.rotation = Quaternion.Euler(0f, m_angle, 0f);
	}
}
