/*
 * Maps item manager events to audio: a pickup switches to the power-up music and plays the pickup
 * sound, the near-end warning plays the countdown sound, and the effect's end stops that sound and
 * returns to gameplay music. It subscribes in Start only when the manager instance exists.
 */
using UnityEngine;
using ZenvaVio;

public class ItemSfxPlayer : MonoBehaviour
{
	[SerializeField]
	private string m_powerupBGM = "BGM_POWER_UP";
	[SerializeField]
	private string m_itemPickupSound = "UI_COUNTDOWN";
	[SerializeField]
	private string m_countDownSound = "UI_COUNTDOWN";
	[SerializeField]
	private string m_gameplayBGM = "BGM_GAME";

	private void Start()
	{
		ItemManager itemManager = ItemManager.instance;
		if(null != itemManager)
		{
			itemManager.onPlayerPickupItem += OnPlayerCollectItem;
			itemManager.onEffectAlmostStop += OnItemEffectAlmostStop;
			itemManager.onEffectStop += OnItemEffectStop;
		}
	}

	private void OnPlayerCollectItem(ItemData _item)
	{
		SoundPlayer.PlayBgm(m_powerupBGM, false);
		SoundPlayer.PlaySfx(m_itemPickupSound);
	}

	private void OnItemEffectAlmostStop(ItemData _item, float _remainingTime)
	{
		SoundPlayer.PlaySfx(m_countDownSound);
	}

	private void OnItemEffectStop(ItemData _item)
	{
		SoundPlayer.StopSfx(m_countDownSound);
		SoundPlayer.PlayBgm(m_gameplayBGM, false);
	}
}
