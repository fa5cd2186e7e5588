/*
 * Offers a paid retry when the game enters RETRY, showing the retry cost and a wait timer whose
 * remaining share fills a progress bar. Confirming pauses the timer and calls
 * GameController.Retry. Success fades the screen in from white and starts a replay countdown;
 * failure opens a child popup about missing mango. The timer running out, or a close with any
 * result but CONFIRMED, computes the final score and moves the game to RESULT or OVER.
 */
using UnityEngine;
using ZenvaVio;

[RequireComponent(typeof(ZenvaVio.Timer))]
public class ContinuePopup : GamePlayPopup 
{
	[SerializeField]
	private UILabel				m_buttonLabel;
	[SerializeField]
	private float				m_screenFadeTime = 0.5f;
	[SerializeField]
	private UILocalize			m_messages;
	[SerializeField]
	private UIProgressBar		m_progressBar;
	[SerializeField]
	private Popup				m_notEnoughMangoPopup;
	[SerializeField]
	private ReplayCountDown		m_replayCountDown;

	private ZenvaVio.Timer		m_waitTimer;
	private GameController		m_gameController;
	private PlayerPersistantData m_playerInfo;

	protected override void Awake()
	{
		base.Awake();
		
		// Singletons are cached once; if either is missing, a RETRY state change skips straight to
		// RESULT.
		m_gameController = SingletonBehaviour<GameController>.instance;
		m_playerInfo = SingletonBehaviour<PlayerPersistantData>.instance;

		m_waitTimer = gameObject.GetComponent<ZenvaVio.Timer>();
		
		if(null != m_notEnoughMangoPopup)
		{
			m_notEnoughMangoPopup.gameObject.SetActive(false);
		}
		
		if(null != m_messages)
		{
			m_messages.onFinishLocalize += OnFinishLocalized;
		}
	}

	void Start()
	{
		gameObject.SetActive(false);
	}

	protected override void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
	{
		switch(_next)
		{
		case GamePlayAttribute.GameState.RETRY:
			
			if(null == m_playerInfo || null == m_gameController)
			{
				SingletonBehaviour<GamePlayAttribute>.instance.gameState = GamePlayAttribute.GameState.RESULT;
			}
			else
			{
				gameObject.SetActive(true);
				
				if(null != m_gameController)
				{
					m_buttonLabel.text = SingletonBehaviour<GameController>.instance.retryCost.ToString();
				}

				// Starts the deadline; Update closes the popup as CANCELED once the timer's
				// counter reaches zero.
				m_waitTimer.CountDown( m_gameController.retryWaitTime );
			}

			break;

		default:
			
			// Deactivating here also stops Update, so a timeout closes the popup once: the
			// CANCELED close sets RESULT or OVER, and that change lands in this branch.
			gameObject.SetActive(false);

			break;
		}
	}

	protected override void OnChildClose(Popup _child, Popup.Result _result)
	{
		// Resumes the timer paused in OnConfirmButtonPressed, then closes with the child's result,
		// so dismissing the child ends the run unless it reports CONFIRMED.
		m_waitTimer.Pause(false);
		OnClose(_result);
	}

	protected override void OnClose(Result _result)
	{
		base.OnClose(_result);
		
		if(null == gameData)
		{
			return;
		}

		if(gameData.gameState == GamePlayAttribute.GameState.NONE)
		{
			return;
		}
		
		// Any result but CONFIRMED ends the run; it picks RESULT when there is a high score or
		// level-up to show, and OVER otherwise.
		if(Result.CONFIRMED != _result)
		{
			ScoringSystem scoreSys = SingletonBehaviour<ScoringSystem>.instance;
			LevellingSystem levelingSys = SingletonBehaviour<LevellingSystem>.instance;
			bool            isNewHighScore = false;
			bool            canLevelUp = false;
			
			if(null!=scoreSys)
			{
				scoreSys.ComputeFinalScore();
				isNewHighScore = scoreSys.isNewHighScore;
				canLevelUp = levelingSys.canLevelUp;
			}
			
			if(isNewHighScore || canLevelUp) 
			{
				gameData.gameState = GamePlayAttribute.GameState.RESULT;
			}
			else 
			{
				gameData.gameState = GamePlayAttribute.GameState.OVER;
			}
		}
	}

	public override void OnConfirmButtonPressed()
	{
		if(children.Length>0)
		{
			// The timer is paused before Retry so the deadline cannot expire while the outcome or
			// the child popup is pending.
			m_waitTimer.Pause(true);

			bool success = m_gameController.Retry();
			
			if(success)
			{
				Continue();
			}
			else
			{
				ShowChildPopup(m_notEnoughMangoPopup);
			}
		}
		else
		{
			base.OnConfirmButtonPressed();
		}
	}
	
	private void OnFinishLocalized(UILocalize _uiLocalize)
	{
		UILabel tempLabel = _uiLocalize.gameObject.GetComponent<UILabel>();
		// The localized text is used as a format string: "You have {0}" with currency 12 becomes
		// "You have 12".
		tempLabel.text = string.Format(tempLabel.text, m_playerInfo.currency.ToString());
	}
	
	private void Continue()
	{
		if(null != SingletonBehaviour<ScreenFader>.instance)
		{
			// Fades from opaque white to fully transparent; OnFadeInEnd removes itself, so it runs
			// once per fade.
			SingletonBehaviour<ScreenFader>.instance.Fade(Color.white, new Color(0f, 0f, 0f, 0f), m_screenFadeTime);
			
			SingletonBehaviour<ScreenFader>.instance.onFinishFading += OnFadeInEnd;
		}
		else
		{
			OnFadeInEnd();
		}
		
		if(null != m_replayCountDown)
		{
			m_replayCountDown.CountDown( m_replayCountDown.countDownTime );
		}
	}
	
	private void OnFadeInEnd()
	{
		if(null != SingletonBehaviour<ScreenFader>.instance)
		{
			SingletonBehaviour<ScreenFader>.instance.onFinishFading -= OnFadeInEnd;
		}
	}

	void Update()
	{
		if(null != m_progressBar)
		{
			m_progressBar.value = m_waitTimer.reverseNormalizedTime;
			
			if(m_waitTimer.counter == 0.0f)
			{
				OnClose(Popup.Result.CANCELED);
			}
		}
	}
}
