using UnityEngine;
using ZenvaVio;

public class LevelUpPopup : Popup
{
	[SerializeField]
	private UILabel			m_playerLevel;
	[SerializeField]
	private UILabel			m_rewardLabel;
	[SerializeField]
	private UILocalize		m_bonusLabel;
	[SerializeField]
	private string			m_levelUpSoundFx = string.Empty;
	
	protected override void Awake()
	{
		base.Awake();
		
		if(null != m_bonusLabel)
		{
			m_bonusLabel.onFinishLocalize += OnFinishLocalizeBonus;
		}

		SoundPlayer.PlaySfx(m_levelUpSoundFx);
	}
	
	void OnFinishLocalizeBonus(UILocalize _uiLocalize)
	{
		// The label localizes at Start, after the show callback has run LevelUp, so the level read
		// is the new one: level + 1 is its 1-based number, and its reward is the one LevelUp paid.
		PlayerPersistantData playerInfo = ZenvaVio.SingletonBehaviour<PlayerPersistantData>.GetInstanceOrCreate(string.Empty);
		CharacterLevelDb characterLevelDb = ZenvaVio.Singleton<CharacterLevelDb>.instance;
		
		if(null != playerInfo && null != characterLevelDb)
		{
			if(null != m_playerLevel)
			{
				m_playerLevel.text = (playerInfo.level + 1).ToString();
			}
			
			if(null != m_rewardLabel)
			{
				m_rewardLabel.text = characterLevelDb.GetReward(playerInfo.level).ToString();
			}
			
			if(null != m_bonusLabel)
			{
				// Unsubscribed before calling Localize again, which would otherwise re-enter this
				// handler and append the bonus text a second time.
				m_bonusLabel.onFinishLocalize -= OnFinishLocalizeBonus;
				
				m_bonusLabel.Localize();
				UILabel tempLabel = m_bonusLabel.gameObject.GetComponent<UILabel>();
				tempLabel.text +=" + " +characterLevelDb.GetLevelBonus(playerInfo.level)+"%";
			}
		}
	}
	
	protected override void OnClose(Result _result)
	{
		base.OnClose(_result);
		
		// Each popup is instantiated per level-up by EndGameUIController, so it destroys itself
		// when it closes.
		Destroy(gameObject);
	}
}
