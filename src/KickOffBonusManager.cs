/*
 * Tracks the player's rank against a leaderboard during a run and turns overtaken friends into
 * kick-off balls. The list comes from SocialManager when connected; otherwise it is one entry
 * holding the local high score. Each frame where the score beats the target's score raises the
 * rank by one and requests the next target's picture. While connected, each overtake also raises
 * overtakenCount. Pictures are queued. OnCoinPlace puts the one reusable ball on a coin spot while
 * an overtake and a picture are pending, and a kick adds bonus score.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenvaVio;

/// <summary>
/// Kick off bonus manager. Manage spawning and logic of kick off ball.
/// </summary>
public class KickOffBonusManager : LevelObjectManager<KickOffBonusManager>
{

	[SerializeField] KickOffBall m_ballPrefab;
	KickOffBall m_ball;

	[SerializeField]
	private int m_kickOffBonus = 20;

    int m_playerRank;
    List<PlayerInfo> m_players;
    bool m_playerConnected = false;
    Queue<Texture> m_targetPictures = new Queue<Texture>();
    Texture m_targetAvatar;
    PlayerScore m_playerScore;
    PlayerInfo m_playerTargetInfo;
    public Texture targetAvatar { get { return m_targetAvatar; } }
    /// <summary>
    /// The gap is clamped, so a target already passed reads 0 instead of a negative number.
    /// </summary>
    public int targetScoreDiff
    {
        get
        {
            if (null != m_playerTargetInfo && null != m_playerScore)
            {
                int diff = m_playerTargetInfo.Score - m_playerScore.currentScore;
                return Mathf.Max(diff, 0);
            }
            return 0;
        }
    }
    public System.Action<Texture> onFriendAvatarChange;
    SocialManager m_socialManager;
    int m_overtakenCount;
    public int playerRank { get { return m_playerRank; } }  // 1st place for leader board.
    public PlayerInfo targetInfo { get { return m_playerTargetInfo; } }
    /// <summary>
    /// This reports 1 until a leaderboard list exists.
    /// </summary>
    public int numPlayer { get { int players = 1; if (null != m_players) { players = m_players.Count; } return players; } }

    public delegate void PlayerRankUpdateCallback(int _newPlayerRank, PlayerInfo _overTakenTarget, PlayerInfo _nextTarget);
    public PlayerRankUpdateCallback onPlayerRankUpdated;

    int overtakenCount
    {
        get { return m_overtakenCount; }
        // Both kicks and camera passes decrement the count, and the clamp keeps it from going
        // below zero.
        set { m_overtakenCount = Mathf.Max(0, value); }
    }

    // Use this for initialization
    void Awake()
    {
        m_playerTargetInfo = new PlayerInfo();
        if (null != m_ballPrefab)
        {
            // Only one ball is created and reused, so at most one is on the field at a time. It
            // starts inactive.
            m_ball = Instantiate(m_ballPrefab) as KickOffBall;
            m_ball.playerCollisionCallback += OnPlayerKickBall;
            m_ball.gameObject.SetActive(false);
            objectInstances.Add(m_ball);
        }
    }

    void Start()
    {
        m_socialManager = SocialManager.instance;
        if (null == m_socialManager)
        {
            // Without a SocialManager the component stays disabled, which also stops Update, where
            // m_socialManager is used unchecked.
            enabled = false;
            return;
        }

        m_playerScore = PlayerScore.instance;
        m_playerConnected = false;
        InitPlayerRank();
    }

    public bool OnCoinPlace(Coin _coin, CoinManager.CoinPos _coinPos)
    {
        // Returns true only when the ball takes the coin spot. That needs a pending overtake, an
        // existing inactive ball and a queued picture, and each placement consumes one picture.
        if (overtakenCount == 0 || null == m_ball || m_ball.gameObject.activeSelf || m_targetPictures.Count == 0)
            return false;

        Vector3 pos = _coinPos.pos;

        m_ball.Reset();
        m_ball.cachedTransform.position = pos;
        m_ball.gameObject.SetActive(true);
        m_ball.friendTexture = m_targetPictures.Dequeue();

        return true;
    }

    void OnPlayerKickBall(LevelObject _object, Player _player)
    {
        if (_object == m_ball)
        {
            overtakenCount--;
            Timer timer = Timer.GetTimer("Ball Timer");
            // After a kick, the ball stays visible for 2 seconds before it is hidden.
            timer.onFinishCallback += () => { m_ball.gameObject.SetActive(false); };
            timer.CountDown(2);

            if (null != PlayerScore.instance)
                PlayerScore.instance.kickOffBonus += m_kickOffBonus;
        }
    }

    protected override void OnCameraPass(LevelObject _object)
    {
        base.OnCameraPass(_object);
        if (_object == m_ball)
        {
            m_ball.gameObject.SetActive(false);
            // A ball that passes out of view without being kicked still uses up one pending
            // overtake.
            overtakenCount--;
        }
    }

    void OnFinishLoadingTargetAvatar(GameObject _target, Texture _avatarTexture)
    {
        m_targetAvatar = _avatarTexture;
        m_targetPictures.Enqueue(_avatarTexture);
        if (onFriendAvatarChange != null)
            onFriendAvatarChange(_avatarTexture);
    }

    /// <summary>
    /// Moves up one rank and targets the entry now ahead: rank 3 becomes 2 and the target becomes
    /// m_players[1]. From rank 1 the rank becomes 0 and the target null. Rank 0 or below returns 0
    /// and changes nothing.
    /// </summary>
    int UpdatePlayerRank(int _prevRank)
    {
        int nextRank = 0;
        if (_prevRank > 0)
        {
            nextRank = _prevRank - 1;
            PlayerInfo prevInfo = m_playerTargetInfo;
            m_playerTargetInfo = GetNextPlayerTarget(nextRank);
            if (null != onPlayerRankUpdated)
                onPlayerRankUpdated(nextRank, prevInfo, m_playerTargetInfo);
        }
        return nextRank;
    }

    /// <summary>
    /// Ranks are 1-based, and any rank outside 1..Count gives null.
    /// </summary>
    public PlayerInfo GetNextPlayerTarget(int _rank)
    {
        PlayerInfo nextTarget = null;
        if (null != m_players && m_players.Count > 0)
        {
            int playerIndex = _rank - 1;    // Rank start from 1st.
            if (m_players.Count > playerIndex && playerIndex >= 0)
            {
                nextTarget = m_players[playerIndex];
            }
        }
        return nextTarget;
    }

    void InitPlayerRank()
    {
        if (m_socialManager.IsConnectedToFB())
        {
            m_players = m_socialManager.LeaderboardList;
        }
        else
        {
            PlayerInfo localPlayer = new PlayerInfo();
            localPlayer.Score = PlayerPersistantData.instance.highScore;
            m_players = new List<PlayerInfo>();
            m_players.Add(localPlayer);
        }

        // Starts one past the last entry and climbs while the candidate's score is not positive.
        // With scores [500, 200, 0], rank 3 lands on the 0 entry, so it ends at rank 2 targeting
        // 200. If every score is 0 or below, the loop stops at rank 0 with the first entry still
        // as target.
        m_playerRank = m_players.Count + 1;
        do
        {
            m_playerRank -= 1;
            if (m_playerRank <= 0)
            {
                m_playerRank = 0;
                break;
            }

            m_playerTargetInfo = GetNextPlayerTarget(m_playerRank);
        }
        while (null != m_playerTargetInfo && m_playerTargetInfo.Score <= 0);

        // LoadPlayerProfilePicture does nothing for a null target, so calling it before the check
        // is harmless.
        LoadPlayerProfilePicture(m_playerTargetInfo);

        if (m_playerTargetInfo == null)
        {
            Debug.LogWarning("m_playerTargetInfo is null.");
            return;
        }

        if (onPlayerRankUpdated != null)
            onPlayerRankUpdated(m_playerRank, null, m_playerTargetInfo);
        Debug.LogWarning("Player Rank: " + m_playerRank + ", Next Target: " + m_playerTargetInfo.Name);
    }

    /// <summary>
    /// Loads the player profile picture.
    /// </summary>
    /// <param name="_targetInfo">Target info.</param>
    public void LoadPlayerProfilePicture(PlayerInfo _targetInfo)
    {
        // Pictures are requested only while connected. Each texture arrives later through
        // OnFinishLoadingTargetAvatar, which queues it for the next ball.
        if (m_playerConnected && null != _targetInfo)
        {
            SingletonBehaviour<SocialManager>.instance.LoadPlayerPicture(null, _targetInfo, OnFinishLoadingTargetAvatar);
        }
    }

    protected override void Update()
    {
        base.Update();

        // On the first frame a connection appears, the flag is set before InitPlayerRank so that
        // the rebuilt target's picture gets requested.
        if (!m_playerConnected && m_socialManager.IsConnectedToFB())
        {
            m_playerConnected = true;
            InitPlayerRank();
        }

        // At most one rank is gained per frame, and rank 0 means no one is left ahead.
        if (m_playerRank != 0 && null != m_playerTargetInfo && m_playerScore.currentScore > m_playerTargetInfo.Score)
        {
            m_playerRank = UpdatePlayerRank(m_playerRank);
            LoadPlayerProfilePicture(targetInfo);

            // report overtake target except local player (no leaderboard).
            if (m_playerConnected)
                overtakenCount++;
        }
    }
}
