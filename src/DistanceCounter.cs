/*
 * Shows the player's current score on the label every frame. It plays the label's color tween
 * while a SOCKS item effect is active and restores the tween's start color when the effect stops.
 */
using UnityEngine;



public class DistanceCounter : GamePlayLabel
{
    TweenColor m_tweener = null;
	
	void Start()
	{
		ItemManager itemManager = ZenvaVio.SingletonBehaviour<ItemManager>.instance;
		if(null != itemManager)
		{
			itemManager.onPlayerPickupItem += OnPlayerPickupItem;
			itemManager.onEffectStop += OnItemEffectStop;
		}
		
		m_tweener = m_label.gameObject.GetComponent<TweenColor>();
		if(null != m_tweener) 
		{
			m_tweener.enabled = false;
		}
	}

	/// <summary>
	/// Empty override: the base GamePlayUI widget hiding outside PLAY does not apply to this label.
	/// </summary>
	protected override void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
	{
	}
	
	void Update()
	{
		m_label.text = playerScore.currentScore.ToString();
	}
	
	void OnPlayerPickupItem(ItemData _item)
	{
		if(ItemData.ItemType.SOCKS != _item.itemType)
		{
			return;
		}
		
		if(null != m_tweener)
		{
			m_tweener.enabled = true;
			m_tweener.ResetToBeginning();
			m_tweener.PlayForward();
		}
	}
	
	void OnItemEffectStop(ItemData _item)
	{
		if(ItemData.ItemType.SOCKS != _item.itemType)
		{
			return;
		}
		
		if(null != m_tweener)
		{
			m_tweener.value = m_tweener.from;	
			m_tweener.enabled = false;
		}
	}
}
