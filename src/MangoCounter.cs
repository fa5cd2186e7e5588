/*
 * Shows the game's mango count on the label every frame. While enabled it registers for the
 * mango_collected message and for the ItemManager pickup and effect-stop events, and OnDisable
 * removes each one.
 */
using UnityEngine;
using ZenvaVio;

public class MangoCounter : GamePlayLabel
{
	[SerializeField]
	private UISprite		m_mangoSprite;
	[SerializeField]
	private MangoCounterFX	m_mangoFx;

	void OnEnable()
	{
		Messenger.Register("mango_collected", OnMangoCollected);

		if(null == ItemManager.instance)
		{
			return;
		}

		ItemManager.instance.onPlayerPickupItem += OnItemCollected;
		ItemManager.instance.onEffectStop += OnItemEffectStop;
	}
	
	void OnDisable()
	{
		Messenger.Unregister("mango_collected", OnMangoCollected);

		if(null != ItemManager.instance)
		{
			ItemManager.instance.onPlayerPickupItem -= OnItemCollected;
			ItemManager.instance.onEffectStop -= OnItemEffectStop;
		}
	}

	void OnItemCollected(ItemData item)
	{
		if(null == item || null == m_mangoFx)
		{
			return;
		}


	}

	void OnItemEffectStop(ItemData item)
	{
		if(null == item || null == m_mangoFx)
		{
			return;
		}
	}

	void OnMangoCollected()
	{
		if(null == m_mangoSprite)
		{
			return;
		}
	}

	void Update()
	{
		m_label.text = gameData.mango.ToString();
	}

	protected override void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
	{
		// This override only activates the object and does not call the base, so leaving PLAY or
		// RETRY does not hide the widgets.
		if(GamePlayAttribute.GameState.PLAY == _next || GamePlayAttribute.GameState.RETRY == _next)
		{
			gameObject.SetActive(true);
		}
	}
}
