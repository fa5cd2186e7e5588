/*
 * Runs the end-of-game popups once the state becomes RESULT: a ResultPopup for a new high score,
 * otherwise a LevelUpPopup if a level-up is available. Level-ups are applied as each LevelUpPopup
 * is shown, and every close checks canLevelUp again, so several pending levels chain one popup
 * each. Whenever no popup can be made, the state moves to OVER.
 */
using UnityEngine;

public class EndGameUIController : ZenvaVio.CustomBehaviour 
{
	[SerializeField]
	private ResultPopup m_resultPopupPrefab;
	[SerializeField]
	private LevelUpPopup m_levelUpPopupPrefab;
	
	private GamePlayAttribute m_gameData;


	void Awake()
	{
		m_gameData = ZenvaVio.SingletonBehaviour<GamePlayAttribute>.instance;
		
		if(null != m_gameData)
		{
			m_gameData.onStateChange += OnGameStateChange;
		}
	}
	
	private bool InstantiatePopup(Popup _popupPrefab) 
	{	
		Popup popup = null;
		
		if(null != _popupPrefab)
		{
			popup = Instantiate(_popupPrefab) as Popup;
			popup.onCloseCallback += OnPopupClose;
			OnPopupShow(popup);
		}
		
		// False when the prefab is unassigned, letting callers fall through to OVER.
		return popup != null;
	}
	
	private void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
	{
		switch(_next) 
		{
		case GamePlayAttribute.GameState.RESULT:
			
			bool success = false;
			
			if(null != ZenvaVio.SingletonBehaviour<LevellingSystem>.instance &&
			   null != ZenvaVio.SingletonBehaviour<ScoringSystem>.instance)
			{
				if(ZenvaVio.SingletonBehaviour<ScoringSystem>.instance.isNewHighScore)
				{
					success = InstantiatePopup(m_resultPopupPrefab);
				}
				else if(ZenvaVio.SingletonBehaviour<LevellingSystem>.instance.canLevelUp)
				{
					success = InstantiatePopup(m_levelUpPopupPrefab);
				}
			}
			
			if(!success)
			{
				m_gameData.gameState = GamePlayAttribute.GameState.OVER;
			}

			break;
		}
	}
	
	private void OnPopupShow(Popup _popup)
	{
		if(_popup is LevelUpPopup)
		{
			LevellingSystem sys = ZenvaVio.SingletonBehaviour<LevellingSystem>.instance;
			if(null == sys)
			{
				// Without a levelling system the level-up popup is dismissed and the run ends.
				_popup.Hide();
				
				m_gameData.gameState = GamePlayAttribute.GameState.OVER;
			}
			else
			{
				// Applying the level on show is what lets OnPopupClose's canLevelUp check move on
				// to the next level.
				sys.LevelUp();
			}
		}
	}
	
	private void OnPopupClose(Popup _popup, Popup.Result _result)
	{
		LevellingSystem sys = ZenvaVio.SingletonBehaviour<LevellingSystem>.instance;
		
		bool nextPopup = false;
		
		if(null != sys && sys.canLevelUp)
		{
			nextPopup = InstantiatePopup(m_levelUpPopupPrefab);
		}
		
		if(!nextPopup)
		{
			m_gameData.gameState = GamePlayAttribute.GameState.OVER;
		}
	}
}
