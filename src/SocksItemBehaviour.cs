/*
 * Sets the game's distance multiplier while the item lasts and restores the value it found at
 * start, so each StopEffect must follow its own StartEffect.
 */
using UnityEngine;

/// <summary>
/// Multiplies the distance counted per step.
/// </summary>
public class SocksItemBehaviour : ItemBehaviour
{
	[SerializeField]
	private float	m_distanceMultiplier = 2f;

	private float	m_prevMultiplier;

	protected override void StartEffect()
	{
		m_prevMultiplier = gameData.distanceMultiplier;
		gameData.distanceMultiplier = m_distanceMultiplier;
	}

	protected override void StopEffect()
	{
		gameData.distanceMultiplier = m_prevMultiplier;
	}
}
