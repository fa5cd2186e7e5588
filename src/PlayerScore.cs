/*
 * Holds the current run's score parts in an object that survives scene loads. currentScore adds
 * distance, the bonuses and extra. The kickOffBonus and extra setters report each change through
 * bonusCallback.
 */
using UnityEngine;
using ZenvaVio;

/// <summary>
///  Score component.
///  Hold remaining score temporary.
/// </summary>
public class PlayerScore : SingletonBehaviour<PlayerScore>
{
    public delegate void ScoreCallback(int _score);

    public float distance;
    public int dribbleBonus;
    public float levelBonus;
    public ScoreCallback bonusCallback;

    private int m_kickOffBonus = 0;
    private int m_extra = 0;

    public int levelBonusScore { get { return (int)(distance * levelBonus); } }

    /// <summary>
    /// With distance 1000.7 and levelBonus 0.05, levelBonusScore is 50. Adding dribble 10, kick-off
    /// 20 and extra 15 gives 1095.7, which truncates to a currentScore of 1095.
    /// </summary>
    public int currentScore { get { return (int)(distance + dribbleBonus + kickOffBonus + levelBonusScore + extra); } }

    public int kickOffBonus
    {
        get { return m_kickOffBonus; }
        set
        {
            // The callback gets the difference, not the new total: going from 20 to 35 reports 15.
            // Reset reports minus the old value, and a zero change is still reported.
            int change = value - m_kickOffBonus;
            m_kickOffBonus = value;
            if (bonusCallback != null)
                bonusCallback(change);
        }
    }

    public int extra
    {
        get { return m_extra; }
        set
        {
            int change = value - m_extra;
            m_extra = value;
            if (bonusCallback != null)
                bonusCallback(change);
        }
    }

    public void Reset()
    {
        distance = 0;
        dribbleBonus = 0;
        kickOffBonus = 0;
        levelBonus = 0;
        extra = 0;
    }

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    void OnEnable()
    {
        // The component is switched back off whenever it is enabled; it only holds data.
        this.enabled = false;
    }

    public override string ToString()
    {
        return string.Format("[PlayerScore: levelBonusScore={0}, currentScore={1}, distance={2}, dribbleBonus={3}, kickOffBonus={4}, levelBonus={5}, extra={6}]", levelBonusScore, currentScore, distance, dribbleBonus, kickOffBonus, levelBonus, extra);
    }
}
