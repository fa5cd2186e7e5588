using UnityEngine;
using ZenvaVio;

/// <summary>
///  Player leveling system.
/// </summary>
public class LevellingSystem : SingletonBehaviour<LevellingSystem>
{
    PlayerPersistantData m_playerInfo;
    PlayerScore m_playerScore;
    int m_maxLevel;
    CharacterLevelDb m_levelDb;

    // total xp require reaching next level.
    public float nextLevelXp { get { return m_levelDb == null || null == m_playerInfo ? 0 : m_levelDb.GetXp(m_playerInfo.level); } }

    // check if the player reach next level or not.
    public bool canLevelUp { get { return (m_levelDb != null && null != m_playerInfo && (m_playerInfo.level != m_maxLevel) && (m_playerInfo.xp >= nextLevelXp)); } }

    /// <summary>
    /// The score is reset here, so each load of this object starts a fresh run score.
    /// </summary>
    void Awake()
    {
        m_playerScore = PlayerScore.GetInstanceOrCreate("PlayerScore");
        m_playerScore.Reset();

        m_playerInfo = PlayerPersistantData.GetInstanceOrCreate("PlayerInfo");

        // If level database is exist, we will find the maximum level value.
        m_levelDb = Singleton<CharacterLevelDb>.instance;
        if (m_levelDb != null)
        {           
            m_maxLevel = m_levelDb.GetMaxLevel();
        }
    }

    void Start()
    {
        // Setup level bonus in player score.
        if (null != m_playerScore)
        {
            // The database value is a percentage, e.g. 10 becomes 0.1. This needs m_levelDb, which
            // Awake may leave null.
            m_playerScore.levelBonus = m_levelDb.GetLevelBonus(m_playerInfo.level) * 0.01f;
        }

        // Only the properties and LevelUp are used, so no per-frame update is needed. Disabled
        // here, not in Awake, as a behaviour disabled in Awake never gets its Start.
        this.enabled = false;
    }

    public void LevelUp()
    {
        m_playerInfo.level++;
        // Add reward to currency
        m_playerInfo.currency += m_levelDb.GetReward(m_playerInfo.level);

        Debug.LogWarning("Congratulation! You are level up!");
    }
}
