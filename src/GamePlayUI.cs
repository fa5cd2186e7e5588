using UnityEngine;

/// <summary>
/// Base class for gameplay HUD elements; its widgets are shown only while the state is PLAY.
/// </summary>
public class GamePlayUI : ZenvaVio.CustomBehaviour 
{
	protected UIWidget[] widgets { get { return m_widgets; } }
	protected GamePlayAttribute gameData { get; private set; }
	protected PlayerScore playerScore { get; private set; }

	private UIWidget[] m_widgets;

	protected virtual void Awake()
	{
		gameData = ZenvaVio.SingletonBehaviour<GamePlayAttribute>.instance;
		// The named fallback creates a PlayerScore if none exists, so playerScore is present even
		// when gameData is null.
		playerScore = ZenvaVio.SingletonBehaviour<PlayerScore>.GetInstanceOrCreate("PlayerScore");
		m_widgets = gameObject.GetComponents<UIWidget>();

		if( null != gameData )
		{
			gameData.onStateChange += OnGameStateChange;
		}
	}

	protected virtual void OnDestroy()
	{

	}

	public virtual void MakeVisible(bool _visible)
	{
		if(null != m_widgets)
		{
			for(int i=0; i< m_widgets.Length; i++)
			{
				m_widgets[i].enabled = _visible;
			}
		}
	}

	protected virtual void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
	{
		// Hide runs before show, so a PLAY-to-PLAY change ends up visible.
		if(GamePlayAttribute.GameState.PLAY == _prev)
		{
			MakeVisible(false);
		}

		if(GamePlayAttribute.GameState.PLAY == _next)
		{
			MakeVisible(true);
		}
	}
}
