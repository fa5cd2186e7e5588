/*
 * Counts finished rounds: it subscribes to the gameplay state change event and adds one unit of
 * progress per round.
 */
using UnityEngine;

public class RunXTimeAchievement : AchievementLogic
{
    private bool m_wasInit = false; // Control initialize condition.

    void Start()
    {
        Init();
    }

    void OnLevelWasLoaded(int _scene)
    {
        Global.Scene scene = (Global.Scene)Application.loadedLevel;
        if(Global.Scene.GAMEPLAY == scene || Global.Scene.WATERPARK == scene)
        {
            if(!m_wasInit)
            {
                Init();
            }
        }
        else
        {
            // The scene has been left, need to re-initialize.
            m_wasInit = false;
        }
    }

    /// <summary>
    /// m_wasInit is set only when GamePlayAttribute exists, so a load without one leaves the next
    /// gameplay load to try again.
    /// </summary>
    private void Init()
    {
        GamePlayAttribute gameplayAttribute = GamePlayAttribute.instance;
        if(null != gameplayAttribute)
        {
            gameplayAttribute.onStateChange += OnGameStateChange;
            m_wasInit = true;
        }
    }

    private void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
    {
        // A round counts once, when the state changes to OVER.
        if(_next == GamePlayAttribute.GameState.OVER)
        {
            // IncreaseProgress divides by the current tier's target, so a target of 5 adds 0.2 per
            // round.
            IncreaseProgress(1.0f);
        }
    }
}
