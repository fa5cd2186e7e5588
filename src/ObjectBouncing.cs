using UnityEngine;
using ZenvaVio;

/// <summary>
/// Sends its object flying, bouncing on the height it started from, until it is disabled.
/// </summary>
public class ObjectBouncing : CustomBehaviour {
	[SerializeField]
	private float m_speed = 15f;
	[SerializeField]
	private float m_gravity = 20f;
	[SerializeField]
	private float m_restitution = 0.5f;

	private bool m_bouncing;
	private float m_groundY;
	private Vector3 m_velocity;
	private Vector3 m_angularVelocity;
	private Vector3 m_angles;

	/// <summary>
	/// The velocity is _velocity plus m_speed along _direction; _angularVelocity spins it in degrees
	/// per second.
	/// </summary>
	public void Bounce(Vector3 _velocity, Vector3 _direction, Vector3 _angularVelocity) {
		m_velocity = _velocity + _direction * m_speed;
		m_angularVelocity = _angularVelocity;
		m_angles = Vector3.zero;
		m_groundY = cachedTransform.position.y;
		m_bouncing = true;
	}

	private void OnDisable() {
		m_bouncing = false;
	}

	private void Update() {
		if (!m_bouncing) {
			return;
		}
		float deltaTime = Time.deltaTime;
		m_velocity.y -= m_gravity * deltaTime;
		Vector3 pos = cachedTransform.position + m_velocity * deltaTime;
		if (pos.y < m_groundY) {
			pos.y = m_groundY;
			m_velocity.y = -m_velocity.y * m_restitution;
		}
		cachedTransform.position = pos;
		m_angles += m_angularVelocity * deltaTime;
		cachedTransform.rotation = Quaternion.Euler(m_angles);
	}
}
