/*
 * When the game state becomes OVER, sends the final score as an analytics event and asks the
 * achievement manager to report all progress. Each step runs only if its manager exists, and the
 * handler is subscribed in Start only if GamePlayAttribute exists.
 */
using UnityEngine;
using ZenvaVio;

public class UpdateAchievementProgress : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if(null != SingletonBehaviour<GamePlayAttribute>.instance)
        {
            SingletonBehaviour<GamePlayAttribute>.instance.onStateChange += OnGameStateChange;
        }
	}
    void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
    {
        if(_next == GamePlayAttribute.GameState.OVER)
        {
            if (null != SingletonBehaviour<GoogleAnalyticsManager>.instance)
            {
                SingletonBehaviour<GoogleAnalyticsManager>.instance.SendEvent(
                    "game",
                    "play", 
                    "score", 
                    SingletonBehaviour<PlayerScore>.instance.currentScore);
            }

            if (null != SingletonBehaviour<AchievementManager>.instance)
            {
                SingletonBehaviour<AchievementManager>.instance.ReportAllProgresses();
            }
        }
    }
}
