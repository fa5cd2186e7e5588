using UnityEngine;

/// <summary>
/// Turns on the Homing of every shown coin that comes within range of the player.
/// </summary>
public class MagnetItemBehaviour : ItemBehaviour
{
	[SerializeField]
	private float	m_range = 15f;

	protected override void StartEffect()
	{
	}

	protected override void StopEffect()
	{
	}

	private void Update()
	{
		if (!m_effectOn)
		{
			return;
		}

		Vector3 playerPos = m_player.cachedTransform.position;
		foreach (Coin coin in FindObjectsOfType<Coin>())
		{
			Homing homing = coin.GetComponent<Homing>();
			if (coin.isHidden || homing.enabled
				|| (coin.cachedTransform.position - playerPos).magnitude > m_range)
			{
				continue;
			}

			homing.target = m_player.cachedTransform;
			homing.enabled = true;
		}
	}
}
