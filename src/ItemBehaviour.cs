using System;
using System.Collections;
using UnityEngine;
using ZenvaVio;

/// <summary>
/// Runs one item type's effect on the player for the item's duration, then undoes it and raises
/// onEffectStop.
/// </summary>
public abstract class ItemBehaviour : CustomBehaviour
{
	public Action<ItemData>	onEffectStop;

	protected Player		m_player;
	protected bool			m_effectOn;

	protected GamePlayAttribute gameData
	{
		get { return GamePlayAttribute.instance; }
	}

	public void EnableEffect(ItemData _item, Player _player)
	{
		m_player = _player;
		StartCoroutine(RunEffect(_item));
	}

	private IEnumerator RunEffect(ItemData _item)
	{
		m_effectOn = true;
		StartEffect();
		// Scaled time, so a pause holds the effect.
		yield return new WaitForSeconds(_item.effectDuration);
		m_effectOn = false;
		StopEffect();

		if (null != onEffectStop)
		{
			onEffectStop(_item);
		}
	}

	protected abstract void StartEffect();
	protected abstract void StopEffect();
}
