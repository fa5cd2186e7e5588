using UnityEngine;

public class FBLikeAchievement : AchievementLogic
{
    private PlayerPersistantData m_playerInfo;
    /// <summary>
    /// This is the high score that unlocks the achievement. It is compared directly with
    /// PlayerPersistantData.highScore.
    /// </summary>
    [SerializeField] private float m_target = 2000f;

    private PlayerPersistantData playerInfo
    {
        get
        {
            if(null == m_playerInfo)
            {
                m_playerInfo = PlayerPersistantData.instance;
            }

            return m_playerInfo;
        }
    }

    public override Achievement achievementData 
    {
        get { return base.achievementData; }
        // An absent achievement has nothing to hide; one already at MAX tier stays out of the popup list.
        set 
        { 
            base.achievementData = value;
            if(null == achievementData)
            {
                return;
            }
            achievementData.hidden = (Achievement.Tier.MAX == achievementData.tier);
            if(achievementData.hidden)
            {
                Debug.Log("FB Like achievement was already claimed.");
            }
        }
    }

    protected override void OnEnable()
    {
        if(null == achievementData || Achievement.Tier.MAX == achievementData.tier)
        {
            enabled = false;    // Disable this script immediately if the achievment has already been complete all the tier.
        }
        else
        {
            // Claiming the reward also opens the Facebook page.
            achievementData.onClaimed += OnClaimed; // Listen to the claimed callback
        }
    }

    private void OnDisable()
    {
        // As OnEnable subscribes; at MAX the handler stays, so the claim after the unlock opens the page.
        if(null != achievementData && Achievement.Tier.MAX != achievementData.tier)
        {
            achievementData.onClaimed -= OnClaimed;
        }
    }

    private void OnClaimed(Achievement _achievement, int _reward)
    {
        Application.OpenURL(SocialManager.FB_PAGE_URL);
    }

    /// <summary>
    /// The achievement stays hidden until the high score reaches m_target, and it is re-checked
    /// every frame.
    /// </summary>
    void Update()
    {
        if(Achievement.Tier.MAX == achievementData.tier)
        {
            enabled = false;
            return;
        }

        if(null != playerInfo && playerInfo.highScore >= m_target)
        {
            Debug.Log(string.Format("Unlocked FB Like achievement. Target: {0}, HighScore: {1}", m_target, playerInfo.highScore));

            // Update all the progress so the user will see the complete bar
            for (int i = 0; i < (int)Achievement.Tier.MAX; i++) 
            {
                // The high score unlocks all three tiers at once, so tier becomes MAX.
                achievementData.progresses[i] = 1.0f;
            }

            // Update the reward index so the user can claim the reward currency from the popup achievement UI
            achievementData.rewardIndex = (int)Achievement.Tier.GOLD;
            
            // Make the achievement visible
            achievementData.hidden = false;

            // Disable this script after unlock this achievement
             enabled = false;
        }
        else
        {
            achievementData.hidden = true;
        }
    }
}
