using UnityEngine;

public class MangoCollectingAchievement : AchievementLogic
{
    /// <summary>
    /// The script subscribes once at Start. Without a CoinManager at that point, coins are never
    /// counted.
    /// </summary>
    private void Start()
    {
        CoinManager coinManager = CoinManager.instance;
        if(null != coinManager)
        {
            coinManager.onPlayerCollectCoin += OnPlayerCollectCoin;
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
