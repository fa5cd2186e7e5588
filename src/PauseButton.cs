/*
 * Pauses gameplay by setting Time.timeScale to 0, setting the game state to PAUSE, and showing a
 * popup created once in Awake. Closing that popup restores a time scale of 1 and the PLAY state.
 * Application focus and pause events are routed through OnMinimize. While the state is PLAY,
 * returning to the app triggers Pause. Update enables the button only in PLAY and disables it in
 * NONE.
 */
using UnityEngine;
using ZenvaVio;

public class PauseButton : GamePlayUI 
{
    [SerializeField]
    private UIButton m_button = null;

    [SerializeField]
    private Popup m_popupPrefab = null;
    private Popup m_popup = null;

    protected override void Awake ()
    {
        base.Awake ();

        if( null == m_popupPrefab )
        {
            return;
        }

        // Without a prefab there is no popup, and Pause then does nothing.
        m_popup = GameObject.Instantiate( m_popupPrefab ) as Popup;
        m_popup.onCloseCallback += OnPopupClose;
        m_popup.Hide();
    }

    protected override void OnGameStateChange (GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
    {
        // ignore state NONE at awake.
        if( GamePlayAttribute.GameState.NONE == _prev )
        {
            return;
        }

        base.OnGameStateChange (_prev, _next);
    }

    public void Pause()
    {
        if( null == m_popup )
        {
            return;
        }

        // Time is frozen before the state changes and the popup appears.
        Time.timeScale = 0f;
        this.gameData.gameState = GamePlayAttribute.GameState.PAUSE;
        
        m_popup.Show();        
    }

    public void OnButtonClick()
    {
        if( null != m_button )
        {
            Pause ();    
        }
    }

    public override void MakeVisible (bool _visible)
    {
        base.MakeVisible (_visible);

        if (null != m_button)
        {
            m_button.isEnabled = _visible;
        }
    }

    private void OnPopupClose(Popup _popup, Popup.Result _result)
    {
        Time.timeScale = 1f;
        this.gameData.gameState = GamePlayAttribute.GameState.PLAY;
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy ();

        // The normal time scale is restored so that destroying this button mid-pause does not
        // leave the game frozen.
        Time.timeScale = 1f;
    }

    private void OnApplicationFocus (bool _focus)
    {
        // Losing focus counts as minimizing, and regaining focus counts as restoring.
        OnMinimize(!_focus);
    }

    private void OnApplicationPause (bool _pause)
    {
        OnMinimize(_pause);
    }

    private void OnMinimize(bool _minimize)
    {
        if( null == GameController.instance || !GameController.instance.gameObject.activeInHierarchy )
        {
            Debug.Log( "[PauseButton.OnMinimize] Gameplay hasn't started yet." );
            return;
        }

        Debug.Log("[PauseButton.OnMinimize] Minimize: " + _minimize);

        // Pausing happens on restore, not on minimize, and only from PLAY. For example, a resume
        // calls OnApplicationPause(false), then OnMinimize(false), then Pause().
        if (!_minimize && GamePlayAttribute.GameState.PLAY == gameData.gameState)
        {
            Pause();
        }
    }

    private void Update()
    {
        if( null == GamePlayAttribute.instance )
        {
            return;
        }

        // In NONE the button is disabled. In PLAY it is enabled. Any other state leaves it as it
        // was.
        if ( GamePlayAttribute.GameState.NONE == GamePlayAttribute.instance.gameState )
        {
            if (null != m_button)
            {
                m_button.isEnabled = false;
            }
            return;
        }

        if (GamePlayAttribute.GameState.PLAY == GamePlayAttribute.instance.gameState)
        {
            if (null != m_button)
            {
                m_button.isEnabled = true;
            }
        }        
    }
}
