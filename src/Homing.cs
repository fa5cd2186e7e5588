using UnityEngine;
using ZenvaVio;

/// <summary>
/// While enabled, steers its object toward target at ItemAttribute's homing speeds.
/// </summary>
public class Homing : CustomBehaviour
{
	public Transform	target;

	private Vector3		m_velocity;

	private void OnEnable()
	{
		m_velocity = Vector3.zero;
	}

	private void Update()
	{
		ItemAttribute attributes = ItemAttribute.instance;
		Vector3 toTarget = target.position - cachedTransform.position;
		// The steering speed is how fast the velocity may turn toward the target per second.
		m_velocity = Vector3.MoveTowards(m_velocity, toTarget.normalized * attributes.homingSpeed, attributes.homingSteeringSpeed * Time.deltaTime);
		cachedTransform.position += m_velocity * Time.deltaTime;
	}
}
