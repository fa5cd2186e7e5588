/*
 * Keeps the player's progress (currency, high score, distance, level, total score and a tier per
 * item type) plus a nested block of social and leaderboard state, all stored in PlayerPrefs. Load
 * reads every progress field, clamps the item tiers and then calls SocialData.Load. Save writes
 * only the progress fields; the social block is written through its own Save. Public setters clamp
 * to non-negative values and raise the level-up or high-score callbacks when the value grows.
 * prevData holds a copy of the progress values taken at Awake or on CopyPlayerDataToPrevData, so
 * callers can compare before and after a run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenvaVio;

public class PlayerPersistantData : PersistantData<PlayerPersistantData>
{
    /// <summary>
    /// Plain copy of the progress fields, with no clamping and no callbacks; its values change only
    /// through its own setters or CopyFromPersistantData.
    /// </summary>
    [System.Serializable]
    public class PlayerData
    {
        [SerializeField] private int m_currency;
        [SerializeField] private int m_highScore;
        [SerializeField] private float m_distance;
        [SerializeField] private int m_level;
        [SerializeField] private int m_totalScore;
        [SerializeField] private int[] m_itemUpgrades;

        public int currency
        {
            get { return m_currency; }
            set { m_currency = value; }
        }
        public int highScore
        {
            get { return m_highScore; }
            set { m_highScore = value; }
        }
        public float distance
        {
            get { return m_distance; }
            set { m_distance = value; }
        }
        public int level
        {
            get { return m_level; }
            set { m_level = value; }
        }
        public int totalScore
        {
            get { return m_totalScore; }
            set { m_totalScore = value; }
        }
        public float xp
        {
            // XP is one hundredth of the total score: a totalScore of 2500 gives an xp of 25.
            get { return totalScore * 0.01f; }
        }
        public float xpPercent
        {
            get
            {
                // Divides xp by the value CharacterLevelDb.GetXp returns for the stored level;
                // gives 0 when that singleton instance is null.
                var charLevelDb = Singleton<CharacterLevelDb>.instance;
                if( null == charLevelDb ) {
                    return 0f;
                }
                return xp / charLevelDb.GetXp( level );
            }
        }
        public int[] itemUpgrades
        {
            get { return m_itemUpgrades; }
            // Clone gives this copy its own int array, so later tier changes in the source don't
            // show up here.
            private set { m_itemUpgrades = ( int[] )value.Clone(); }
        }

        public void CopyFromPersistantData( PlayerPersistantData data )
        {
            currency = data.currency;
            highScore = data.highScore;
            distance = data.distance;
            level = data.level;
            totalScore = data.totalScore;
            // Goes through the private setter, so the snapshot gets a cloned array rather than
            // sharing the source's.
            itemUpgrades = data.itemUpgrades;
        }
    }

    /// <summary>
    /// Player and friend records, last uploaded score, share and leaderboard timestamps, the SNS
    /// flag and a Game Center preference counter, stored in PlayerPrefs under its own keys by Save
    /// and read back by Load.
    /// </summary>
    [System.Serializable]
    public class SocialData
    {
        const string PLAYER_KEY = "player";
        const string FRIEND_NUM = "friend_num";
        const string FRIEND_KEY = "friend";
        const string INFO_KEY_FBID = "fbid";
        const string INFO_KEY_NAME = "name";
        const string INFO_KEY_PICURL = "picurl";
        const string INFO_KEY_SCORE = "score";
        const string LAST_HIGHSCORE_UPLOADED_KEY = "last_highscore_uploaded";
        const string LAST_LEADERBOARD_REFRESH_TIME_KEY = "last_leaderboard_refresh_time";
        const string LAST_SHARE_TIME_KEY = "last_share_time";
		const string DID_SHARE_SNS_KEY = "did_share_sns";
        const string PREFER_GAME_CENTER_KEY = "prefer_gc";
        /// <summary>
        /// Starting value Load uses for the preference counter when no key is stored.
        /// </summary>
        const int PREFER_GAME_CENTER_DEFAULT_COUNT = 3;

        [SerializeField] PlayerInfo m_player;
        [SerializeField] List<PlayerInfo> m_friends;
        [SerializeField] int m_lastHighscoreUploaded;
        [SerializeField] DateTime m_lastLeaderboardRefreshTime;
        [SerializeField] DateTime m_lastShareTime;
        [SerializeField] bool m_didShareSNS;
        /// <summary>
        /// Preference counter: 0 or below means missed forever, int.MaxValue means preferred
        /// forever, and any value in between is still undecided.
        /// </summary>
        [SerializeField] int m_preferGameCenterCount;

        public PlayerInfo player
        {
            get { return m_player; }
            set { m_player = value; }
        }
        public List<PlayerInfo> friends
        {
            get { return m_friends; }
            set { m_friends = value; }
        }
        public int lastHighscoreUploaded
        {
            get { return m_lastHighscoreUploaded; }
            set { m_lastHighscoreUploaded = value; }
        }
        private DateTime lastLeaderboardRefreshTime
        {
            get { return m_lastLeaderboardRefreshTime; }
            set { m_lastLeaderboardRefreshTime = value; }
        }
        private DateTime lastShareTime
        {
            get { return m_lastShareTime; }
            set { m_lastShareTime = value; }
        }
        public double TimeSinceLastLeaderboardRefreshInMinutes
        {
            get
            {
                Debug.Log( "last refresh at = " + m_lastLeaderboardRefreshTime );
                // With no stored refresh time the field is DateTime.MinValue, so the result is
                // very large and any minutes threshold is passed.
                return DateTime.Now.Subtract( m_lastLeaderboardRefreshTime ).TotalMinutes;
            }
        }
        public bool didShareSNS
        {
            get { return m_didShareSNS; }
            private set { m_didShareSNS = value; }
        }
        private int preferGameCenterCount
        {
            get { return m_preferGameCenterCount; }
            set { m_preferGameCenterCount = value; }
        }

        public void MissOutGameCenter()
        {
            // From the default of 3, three calls reach 0 and HasMissedOutGameCenterForever turns
            // true; a call after SetPreferGameCenterForever drops the counter below int.MaxValue,
            // so HasPreferredGameCenterForever turns false.
            preferGameCenterCount--;
        }
        public bool HasMissedOutGameCenterForever()
        {
            return preferGameCenterCount <= 0;
        }
        public void SetPreferGameCenterForever()
        {
            preferGameCenterCount = int.MaxValue;
        }
        public bool HasPreferredGameCenterForever()
        {
            return preferGameCenterCount == int.MaxValue;
        }
        public void SetLeaderboardRefreshTimeToNow()
        {
            m_lastLeaderboardRefreshTime = DateTime.Now;
            // Writes the whole social block to PlayerPrefs at once, not just this timestamp.
            Save();
        }
        public void ResetShareTime()
        {
            // DateTime.MinValue is the "never" marker; Save does not write a timestamp that holds
            // it.
            m_lastShareTime = DateTime.MinValue;
        }
        public void SetShareTimeToNow( bool forceSave = false )
        {
            m_lastShareTime = DateTime.Now;
            if( forceSave )
            {
                Save();
            }
        }
        public void SetFlagForShareSNS( bool value, bool forceSave = false )
        {
            // An unchanged value returns here, so forceSave has no effect in that case.
            if( value == didShareSNS )
            {
                return;
            }
            didShareSNS = value;
            if( forceSave )
            {
                Save();
            }
        }
        public double TimeSinceLastShareInHours()
        {
            Debug.Log( "last refresh at = " + m_lastShareTime );
            return System.DateTime.Now.Subtract( m_lastShareTime ).TotalHours;
        }

        private void SaveDateTime( string key, DateTime dt )
        {
            // ToBinary packs ticks and DateTime kind into one long, kept as a decimal string
            // because PlayerPrefs has no 64-bit integer setter.
            PlayerPrefs.SetString( key, dt.ToBinary().ToString() );
        }
        private DateTime LoadDateTime( string key )
        {
            var dtString = PlayerPrefs.GetString( key, string.Empty );
            // A missing key gives DateTime.MinValue, the same "never" marker Save skips.
            if( string.IsNullOrEmpty( dtString ) )
            {
                return DateTime.MinValue;
            }
            // Convert.ToInt64 throws a FormatException if the stored string is not a number.
            var dtBinary = System.Convert.ToInt64( dtString );
            return DateTime.FromBinary( dtBinary );
        }
        private void DeleteInfoKey( string key )
        {
            // Record keys have the form "<prefix>.<field>", for example "friend0.name".
            PlayerPrefs.DeleteKey( key + "." + INFO_KEY_FBID );
            PlayerPrefs.DeleteKey( key + "." + INFO_KEY_NAME );
            PlayerPrefs.DeleteKey( key + "." + INFO_KEY_PICURL );
            PlayerPrefs.DeleteKey( key + "." + INFO_KEY_SCORE );
        }
        private void SaveInfo( string key, PlayerInfo info )
        {
            // A null record writes nothing, so any keys already stored under this prefix are left
            // as they were.
            if( null == info ) {
                return;
            }
            PlayerPrefs.SetString( key + "." + INFO_KEY_FBID, info.FBID );
            PlayerPrefs.SetString( key + "." + INFO_KEY_NAME, info.Name );
            PlayerPrefs.SetString( key + "." + INFO_KEY_PICURL, info.PictureURL );
            PlayerPrefs.SetInt( key + "." + INFO_KEY_SCORE, info.Score );
        }
        private PlayerInfo LoadInfo( string key )
        {
            var fbid = PlayerPrefs.GetString( key + "." + INFO_KEY_FBID, string.Empty );
            // An empty fbid means no record exists under this prefix, so null is returned.
            if( string.IsNullOrEmpty( fbid ) )
            {
                return null;
            }
            return new PlayerInfo() {
                FBID = fbid,
                Name = PlayerPrefs.GetString( key + "." + INFO_KEY_NAME, string.Empty ),
                PictureURL = PlayerPrefs.GetString( key + "." + INFO_KEY_PICURL, string.Empty ),
                Score = PlayerPrefs.GetInt( key + "." + INFO_KEY_SCORE, 0 )
            };
        }

        public void Save()
        {
            if( null != player ) {
                SaveInfo( PLAYER_KEY, player );
            }

            // An empty or null list stores a count of 0, so the next Load reads no friends.
            if( null != friends &&
                0 < friends.Count ) {
                // Friends are stored as a count plus one record per index, under the prefixes
                // "friend0", "friend1" and so on.
                var numFriends = friends.Count;
                PlayerPrefs.SetInt( FRIEND_NUM, numFriends );
                for( int i = 0; numFriends > i; ++i ) {
                    SaveInfo( FRIEND_KEY + i, friends[ i ] );
                }
            }
            else {
                PlayerPrefs.SetInt( FRIEND_NUM, 0 );
            }

            PlayerPrefs.SetInt( LAST_HIGHSCORE_UPLOADED_KEY, lastHighscoreUploaded );

            // Timestamps still at DateTime.MinValue are not written.
            if( DateTime.MinValue != lastShareTime ) {
                SaveDateTime( LAST_SHARE_TIME_KEY, lastShareTime );
            }

			if( DateTime.MinValue != lastLeaderboardRefreshTime ) {
				SaveDateTime( LAST_LEADERBOARD_REFRESH_TIME_KEY, lastLeaderboardRefreshTime );
			}

            PlayerPrefs.SetInt( PREFER_GAME_CENTER_KEY, preferGameCenterCount );
			PlayerPrefUtils.SetBool( DID_SHARE_SNS_KEY, didShareSNS );
            
            // Writes the pending PlayerPrefs changes to disk.
            PlayerPrefs.Save();
        }

        public void Load()
        {
            // player is null when no fbid is stored.
            player = LoadInfo( PLAYER_KEY );
            Debug.Log( "Loading player info = " + player );

            var numFriends = PlayerPrefs.GetInt( FRIEND_NUM, 0 );
            if( 0 < numFriends ) {
                friends = new List<PlayerInfo>();
                for( int i = 0; numFriends > i; ++i ) {
                    // A null result from LoadInfo is added too, so the list length matches the
                    // stored count and may contain null entries.
                    var friend = LoadInfo( FRIEND_KEY + i );
                    friends.Add( friend );
                }
            }
            else {
                // A stored count of zero leaves friends null, not an empty list.
                friends = null;
            }

            // -1 when nothing is stored, the same value DeletePlayerAccount sets.
            lastHighscoreUploaded = PlayerPrefs.GetInt( LAST_HIGHSCORE_UPLOADED_KEY, -1 );

            lastShareTime = LoadDateTime( LAST_SHARE_TIME_KEY );
            lastLeaderboardRefreshTime = LoadDateTime( LAST_LEADERBOARD_REFRESH_TIME_KEY );
            
			preferGameCenterCount = PlayerPrefs.GetInt( PREFER_GAME_CENTER_KEY, PREFER_GAME_CENTER_DEFAULT_COUNT );
			didShareSNS = PlayerPrefUtils.GetBool( DID_SHARE_SNS_KEY, false );
        }

        /// <summary>
        /// Friend records are deleted by index, up to the count of the friends list held in memory.
        /// </summary>
        private void DeletePlayerKeys()
        {
            DeleteInfoKey( PLAYER_KEY );
            PlayerPrefs.DeleteKey( FRIEND_NUM );

            if( null != friends &&
                0 < friends.Count ) {
                var numFriends = friends.Count;
                for( int i = 0; numFriends > i; ++i ) {
                    DeleteInfoKey( FRIEND_KEY + i );
                }
            }

            PlayerPrefs.DeleteKey( LAST_HIGHSCORE_UPLOADED_KEY );
            PlayerPrefs.DeleteKey( LAST_LEADERBOARD_REFRESH_TIME_KEY );
        }

        /// <summary>
        /// Clears the player, friends, last uploaded score and refresh time from both PlayerPrefs
        /// and memory, but keeps the share time, SNS flag and Game Center counter.
        /// </summary>
        public void DeletePlayerAccount()
        {
            DeletePlayerKeys();
            PlayerPrefs.Save();

            player = null;
            if( null != friends ) {
                friends.Clear();
                friends = null;
            }
            lastHighscoreUploaded = -1;
            lastLeaderboardRefreshTime = DateTime.MinValue;
        }

        /// <summary>
        /// Along with the account keys, this also deletes the share time, Game Center counter and
        /// SNS flag keys; the in-memory fields keep their values.
        /// </summary>
        public void Reset()
        {
            DeletePlayerKeys();
			
            PlayerPrefs.DeleteKey( LAST_SHARE_TIME_KEY );
            PlayerPrefs.DeleteKey( PREFER_GAME_CENTER_KEY );
            PlayerPrefs.DeleteKey( DID_SHARE_SNS_KEY );
            PlayerPrefs.Save();
        }
    }

    private const string CURRENCY_KEY = "mango";
    private const string HIGHSCORE_KEY = "highscore";
    private const string DISTANCE_KEY = "distance";
    private const string LEVEL_KEY = "level";
    private const string SCORE_KEY = "total_score";
    private const string LAST_SCORE_KEY = "last_score";
    private const string ITEM_UPGRADES_KEY = "item_upgrades";

    [SerializeField] private int m_currency = 0;
    [SerializeField] private int m_highScore = 0;
    [SerializeField] private float m_distance = 0;
    [SerializeField] private int m_level = 0;
    [SerializeField] private int m_totalScore = 0;
    /// <summary>
    /// One slot per item type, indexed by (int)ItemType, each holding that item's upgrade tier.
    /// </summary>
    [SerializeField] private int[] m_itemUpgrades = new int[ (int)ItemData.ItemType.__MAX__ ];
    [SerializeField] private int m_lastScore = 0;

    /// <summary>
    /// Copy of the progress values from before the latest change, used to animate from old to new
    /// level and XP.
    /// </summary>
    public PlayerData m_prevData = new PlayerData();
    [SerializeField] private SocialData m_socialData = new SocialData();
    /// <summary>
    /// Set by other code; called with the new level or new high score when the value grows.
    /// </summary>
    public Action<int> onPlayerLevelUp;
    public Action<float> onBreakNewHighScore;

    public PlayerData prevData
    {
        get { return m_prevData; }
    }

    public void CopyPlayerDataToPrevData()
    {
        m_prevData.CopyFromPersistantData( this );
    }

    public SocialData socialData
    {
        get { return m_socialData; }
        private set { m_socialData = value; }
    }

    public int currency
    {
        get { return m_currency; }
        // Negative values are stored as 0.
        set { m_currency = Mathf.Max( value, 0 ); }
    }
    public int highScore
    {
        get { return m_highScore; }
        set {
            int newHighScore = Mathf.Max( value, 0 );

            // Fires before the field is updated, so a handler that reads highScore still sees the
            // old value; a score of 480 against a stored 500 raises nothing.
            if( newHighScore > m_highScore && null != onBreakNewHighScore ) {
                onBreakNewHighScore( newHighScore );
            }
            m_highScore = newHighScore;
        }
    }
    public float distance
    {
        get { return m_distance; }
        set { m_distance = Mathf.Max( value, 0 ); }
    }
    public int level
    {
        get { return m_level; }
        set { 
            int newLevel = Mathf.Max( value, 0 );
            // A jump from level 2 to 5 fires once, with 5; setting the same or a lower level fires
            // nothing.
            if( newLevel > m_level && null != onPlayerLevelUp ) {
                onPlayerLevelUp( newLevel );
            }
            m_level = newLevel; 
        }
    }
    public int totalScore
    {
        get { return m_totalScore; }
        set{ m_totalScore = Mathf.Max( value, 0 ); }
    }
    public int lastScore
    {
        get { return m_lastScore; }
        set { m_lastScore = value; }
    }
    public float xp
    {
        get { return totalScore * 0.01f; }
    }
    public float xpPercent
    {
        get
        {
            var charLevelDb = Singleton<CharacterLevelDb>.instance;
            if( null == charLevelDb ) {
                return 0f;
            }
            return xp / charLevelDb.GetXp( level );
        }
    }
    public int[] itemUpgrades
    {
        get { return m_itemUpgrades; }
    }

    float GetBonusPercentage( float _bonus )
    {
		// Turns a percentage bonus into a multiplier: 25 gives 1.25.
		return 1 + (_bonus * 0.01f);
	}

    protected override void Awake() 
    {
        base.Awake();
        DontDestroyOnLoad( gameObject );

        // prevData starts equal to whatever the fields hold after base.Awake.
        prevData.CopyFromPersistantData( this );       
    }

    public override void Load()
    {
        // Writes the fields directly, bypassing the setters, so loading applies no clamping and
        // raises no callbacks; missing keys read as 0.
        m_currency = PlayerPrefs.GetInt( CURRENCY_KEY );
        m_highScore = PlayerPrefs.GetInt( HIGHSCORE_KEY );
        m_level = PlayerPrefs.GetInt( LEVEL_KEY );
        m_distance = PlayerPrefs.GetFloat( DISTANCE_KEY );
        m_totalScore = PlayerPrefs.GetInt( SCORE_KEY );
        m_itemUpgrades = PlayerPrefUtils.GetIntArray( ITEM_UPGRADES_KEY, (int)ItemData.ItemType.__MAX__ );
        m_lastScore = PlayerPrefs.GetInt( LAST_SCORE_KEY );
               
        for( int i = 0; m_itemUpgrades.Length > i; ++i ) {
            // Each tier is clamped to the range 1..TIER_COUNT, so a stored 0 becomes tier 1.
            m_itemUpgrades[ i ] = Mathf.Clamp( m_itemUpgrades[ i ], 1, UpgradeInfo.TIER_COUNT );
        }

        socialData.Load();
    }

    /// <summary>
    /// Social data is not written here; that happens through socialData.Save.
    /// </summary>
    public override void Save()
    {
        PlayerPrefs.SetInt( CURRENCY_KEY, m_currency );
        PlayerPrefs.SetInt( HIGHSCORE_KEY, m_highScore );
        PlayerPrefs.SetInt( LEVEL_KEY, m_level );
        PlayerPrefs.SetFloat( DISTANCE_KEY, m_distance );
        PlayerPrefs.SetInt( SCORE_KEY, m_totalScore );
        PlayerPrefs.SetInt( LAST_SCORE_KEY, m_lastScore );
        PlayerPrefUtils.SetIntArray( ITEM_UPGRADES_KEY, m_itemUpgrades );
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Goes through the setters, but setting values to zero never raises the growth callbacks.
    /// Nothing is saved and socialData is not touched; every item tier returns to 1.
    /// </summary>
    public override void Reset()
    {
        currency = 0;
        distance = 0;
        highScore = 0;
        level = 0;
        totalScore = 0;
        lastScore = 0;

        for(int i = 0; m_itemUpgrades.Length > i; ++i ) {
            m_itemUpgrades[ i ] = 1;
        }
    }
}
