/*
 * Keeps the runtime list of achievements alive across scenes, rebuilding it at startup by pairing
 * each AchievementLogic component on the same GameObject with static values from TrainingDb and a
 * saved record from the persistent store. Each rebuilt Achievement gets the manager's unlock and
 * claim handlers, so a tier filling or a reward being claimed saves that achievement at once and
 * then forwards the event to the public callbacks. On destruction every achievement is written
 * back in one pass. RefreshProgress must run before UnclaimedCount, SaveAllProgresses or
 * ReportAllProgresses, since they walk the array it fills.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenvaVio;

public class AchievementManager : SingletonBehaviour<AchievementManager>
{
    /// <summary>
    /// Holds only achievements whose id had a saved record at the last RefreshProgress; it stays
    /// null if that call returned early.
    /// </summary>
    public Achievement[] achievements
    {
        get;
        private set;
    }

    public System.Action<Achievement, Achievement.Tier> achievementUnlockCallback;
    public System.Action<Achievement, int> achievementClaimCallback;

    /// <summary>
    /// Set only in OnDestroy; lets SaveAllProgresses tell the final save apart from ordinary ones.
    /// </summary>
    private bool m_isApplicationQuitting = false;
    [SerializeField] string m_achievementUnlockSoundEffect = "PC_ACHIEVEMENT";

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        RefreshProgress();
    }

    private void OnDestroy()
    {
        // The flag is raised before saving so that SaveAllProgresses may also destroy the data
        // object it used.
        m_isApplicationQuitting = true;
        SaveAllProgresses();
    }

    /// <summary>
    /// Counts achievements with a filled tier whose reward is not yet taken; for example, bronze
    /// and silver filled with only bronze claimed gives rewardIndex 1 below tier 2, which adds one.
    /// </summary>
    public int UnclaimedCount
    {
        get
        {
            int unclaimedCount = 0;
            foreach(Achievement achievement in achievements)
            {
                if(achievement.canClaim)
                {
                    ++unclaimedCount;
                }
            }
            return unclaimedCount;
        }
    }

    public static string GetLocalizedAchievementDescription(Achievement _achievement, Achievement.Tier _tier)
    {
        if(null == Localization.instance)
        {
            return _achievement.description;
        }

        // Clamps MAX to GOLD because targets has one slot per real tier; a fully claimed
        // achievement passes rewardIndex 3 and gets the gold target at index 2.
        int tierIndex = (int)(_tier > Achievement.Tier.GOLD ? Achievement.Tier.GOLD : _tier);

        string desc = Localization.instance.Get(_achievement.description);
        desc = string.Format(desc, _achievement.targets[tierIndex].ToString()); // Replace the position holder "{0}" with achievement target

		return desc;
    }

    /// <summary>
    /// Loads progress
    /// </summary>
    public void RefreshProgress()
    {
        AchievementPersistantData data = AchievementPersistantData.GetInstanceOrCreate("AchievementInfo");
        if(null == data)
            return;

        var savedRecords = data.records;
        if(null == savedRecords)
            return;

        // A fresh Achievement is built per logic component instead of editing the serialized one,
        // and is handed back to that component at the end of the loop.
        AchievementLogic[] achievementLogics = gameObject.GetComponents<AchievementLogic>();
        List<Achievement> newAchievements = new List<Achievement>();
        TrainingDb trainingDb = Singleton<TrainingDb>.instance;
        for (int i = 0, count = achievementLogics.Length; i < count; i++) 
        {
            //Load all Achievement Logics
            Achievement achievement = new Achievement();

            string id = achievementLogics[i].achievementData.id;

            AchievementPersistantData.Record record;
            if(!savedRecords.TryGetValue(id, out record))
            {
                // A logic with no saved record keeps its own serialized data, gets no manager
                // handlers and is left out of the array.
                continue;
            }

            //Links Achievement Logics with Database Record
            achievement.id = id;
            achievement.description = trainingDb.GetDescription(id);
            achievement.targets = trainingDb.GetTargets(id);
            achievement.rewards = trainingDb.GetRewards(id);
            achievement.gamecenterId = trainingDb.GetGameCenterAchievementID(id);

            achievement.progresses = record.progresses;
            // The rewardIndex setter clamps the saved value to the range 0 to 3.
            achievement.rewardIndex = record.rewardIndex;

            //Register Achievement Callback Listener
            achievement.onProgressionComplete += OnAchievementUnlock;
            achievement.onClaimed += OnAchievementClaimed;
            
            newAchievements.Add(achievement);

            // From here the component and the manager share one object, so progress made by the
            // component is what the manager saves.
            achievementLogics[i].achievementData = achievement;
        }

        //Stores all detected achievement
        achievements = newAchievements.ToArray();
    }

    //Adds achivement progression record into dictionary
	private void SetAchievementProgress(Dictionary<string, AchievementPersistantData.Record> _savedRecords, Achievement _achievement)
    {
        if(null == _savedRecords || null == _achievement)
            return;

        string achievementID = _achievement.id;
        AchievementPersistantData.Record record;
        if(!_savedRecords.TryGetValue(achievementID, out record))
        {
            record = new AchievementPersistantData.Record();
            _savedRecords.Add(achievementID, record);
        }

        record.progresses = _achievement.progresses;
        record.rewardIndex = _achievement.rewardIndex;

        // Writing through the indexer stores the updated record whether Record is a class or a
        // struct.
        _savedRecords[achievementID] = record;
    }

    /// <summary>
    /// Update a achievement progress in "AchievementPersistantData.records" dictionary and save the progress.
    /// </summary>
    public void SaveProgress(Achievement _achievement)
    {
        AchievementPersistantData data = AchievementPersistantData.GetInstanceOrCreate("AchievementInfo");
        if(null == data)
            return;
            
        Dictionary<string, AchievementPersistantData.Record> saveRecords = data.records;
        
        SetAchievementProgress(saveRecords, _achievement);

        data.Save();
    }

    /// <summary>
    /// Update a achievement progress in "AchievementPersistantData.records" dictionary and save the progress.
    /// </summary>
    public void SaveAllProgresses()
    {
        bool clean;
        AchievementPersistantData data = AchievementPersistantData.GetInstanceOrCreate("AchievementInfo", out clean);
        if(null == data)
            return;

        Dictionary<string, AchievementPersistantData.Record> saveRecords = data.records;
        
        for (int i = 0; i < achievements.Length; i++) 
        {
            Achievement achievement = achievements[i];
            SetAchievementProgress(saveRecords, achievement);
        }

        data.Save();

        // The data object is destroyed only during the final save from OnDestroy, and only when
        // GetInstanceOrCreate returned the flag set.
        if(m_isApplicationQuitting && clean)
        {
            DestroyImmediate(data.gameObject);
        }
    }

    /// <summary>
    /// Update progress on all gamecenter's achievements
    /// </summary>
    /// <remarks>
    /// This function should only be executed after a complete load
    /// Typically called after the manager is Awaken
    /// </remarks>
    public void ReportAllProgresses()
    {
        for (int i = 0; i < achievements.Length; i++) 
        {
            Achievement achievement = achievements[i];
            achievement.ReportProgress();
        }
    }

    //------CALLBACKS------

    void OnAchievementUnlock(Achievement _achievement, Achievement.Tier _tier)
    {
        SaveProgress(_achievement);

        if(null != achievementUnlockCallback)
        {
            achievementUnlockCallback(_achievement, _tier);
        }

        SoundPlayer.PlaySfx(m_achievementUnlockSoundEffect);
    }

    void OnAchievementClaimed(Achievement _achievement, int _reward)
    {
        // Claim raises rewardIndex before this handler runs, so the save below already records the
        // claim alongside the added currency.
        PlayerPersistantData playerInfo = PlayerPersistantData.GetInstanceOrCreate("PlayerInfo");
        playerInfo.currency += _reward;

        SaveProgress(_achievement);

        if(null != achievementClaimCallback)
        {
            achievementClaimCallback(_achievement, _reward);
        }
    }
}
