using UnityEngine;

public class MangoCollectingAchievement : AchievementLogic
{
    private bool m_wasInit = false; // Control initialize condition.

    /// <summary>
    /// The script subscribes once per gameplay visit to that scene's CoinManager, like
    /// ItemAchievement.
    /// </summary>
    private void Start()
    {
        Init();
    }

    void OnLevelWasLoaded(int _scene)
    {
        Global.Scene scene = (Global.Scene)_scene;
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

    private void Init()
    {
        CoinManager coinManager = CoinManager.instance;
        if(null != coinManager)
        {
            coinManager.onPlayerCollectCoin += OnPlayerCollectCoin;
            m_wasInit = true;
        }
        else
        {
            Debug.LogWarning("CoinManager instance not found.");
        }
    }

    private void OnPlayerCollectCoin(Coin _coin)
    {
        // Each coin adds one toward the current tier target.
        IncreaseProgress(1.0f);
    }
}
