/*
 * Turns the run's PlayerScore into saved results: the last score, a running total and the high
 * score. It also adds points when the player destroys an obstacle.
 */
using UnityEngine;
using System.Collections;
using ZenvaVio;

public class ScoringSystem : SingletonBehaviour<ScoringSystem>
{
    PlayerScore m_playerScore;
    PlayerPersistantData m_playerInfo;
    public bool isNewHighScore
    {
        get
        {
            return null != m_playerScore && null != m_playerInfo && m_playerScore.currentScore > m_playerInfo.highScore;
        }
    }

    [SerializeField]
    private int m_objectDestroyScore = 15;

    IEnumerator Start()
    {
        m_playerScore = PlayerScore.instance;
        m_playerInfo = PlayerPersistantData.instance;

        while (null == ObstacleManager.instance) yield return null;
        ObstacleManager.instance.onPlayerHitObstacle += OnPlayerHitObstacle;
    }

    public void ComputeFinalScore()
    {
        m_playerInfo.lastScore = m_playerScore.currentScore;
        // Each call adds to the total again, so this must run once per game.
        m_playerInfo.totalScore += m_playerScore.currentScore;
    }

    public void SaveHighScore()
    {
        // The high score is overwritten without comparison, so check isNewHighScore first.
        m_playerInfo.highScore = m_playerScore.currentScore;
    }

    void OnPlayerHitObstacle(Obstacle _obstacle, Player _player)
    {
        switch (_obstacle.collisionResult)
        {
            case Obstacle.CollisionResult.OBJECT_DESTROYED:
                // Adding through extra fires PlayerScore's bonusCallback with the added points.
                m_playerScore.extra += m_objectDestroyScore;
                break;
        }
    }
}
