/*
 * Raises the game's time scale in line with the distance run, up to m_maxTimeScale. The state
 * handler enables this component on entering PLAY and disables it on leaving PLAY, so the speed-up
 * only runs during play. Both singletons are looked up lazily and then cached.
 */
using UnityEngine;

public class GamePlaySpeedUp : MonoBehaviour {

    private GamePlayAttribute m_gameData;
    private PlayerScore m_playerScore;

    [SerializeField]
    private float m_maxTimeScale = 1.25f;

    [SerializeField]
    private float m_speedUpDistance = 300.0f;

    [SerializeField]
    private float m_speedAdd = 0.01f;

    private GamePlayAttribute gameData
    {
        get
        {
            if (null == m_gameData)
                m_gameData = GamePlayAttribute.instance;
            return m_gameData;
        }
    }

    private PlayerScore playerScore
    {
        get
        {
            if (null == m_playerScore)
                m_playerScore = PlayerScore.instance;
            return m_playerScore;
        }
    }

    // Use this for initialization
    void Start()
    {
        if(null != gameData)
        {
            gameData.onStateChange += OnGameStateChange;
        }
    }

    private void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
    {
        if (GamePlayAttribute.GameState.PLAY == _next)
            enabled = true;
        else if (GamePlayAttribute.GameState.PLAY == _prev)
            enabled = false;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (gameData.timeScale >= m_maxTimeScale)
        {
            this.enabled = false;
        }

        float distanceMultiplier = m_speedAdd / m_speedUpDistance;

        // With the defaults, the scale grows by 0.01 per 300 distance units: distance 3000 gives
        // 1.1, and the 1.25 cap is reached at 7500. The frame that disables the component still
        // writes the capped value.
        gameData.timeScale = Mathf.Min(m_maxTimeScale, 1.0f + playerScore.distance * distanceMultiplier);
    }
}
