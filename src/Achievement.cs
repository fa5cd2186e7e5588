using UnityEngine;

[System.Serializable]
public class Achievement
{
    /// <summary>
    /// The tier index also indexes the targets, rewards and progresses arrays. MAX means all three
    /// tiers are done.
    /// </summary>
    public enum Tier
    {
        BRONZE, 
        SILVER,
        GOLD,
        MAX
    }

    public string id = string.Empty;
    
    public string description = string.Empty;

    public int[] targets = new int[(int)Tier.MAX];  // Seperate target to BRONZE / SILVER / GOLD

    public int[] rewards = new int[(int)Tier.MAX];  // Seperate reward to BRONZE / SILVER / GOLD

    public string gamecenterId = string.Empty;

    public System.Action<Achievement, Tier> onProgressionComplete;
    public System.Action<Achievement, int> onClaimed;

    [SerializeField] float[] m_progresses = new float[(int)Tier.MAX];   // Progession visual bar for BRONZE / SILVER / GOLD

    public bool hidden = false; // Control the achievement hidden status

    /// <summary>
    /// This ranges from 0 to 3. A value of 3 means every tier reward has been claimed.
    /// </summary>
    private int m_rewardIndex = 0;      // Records the next level of achievement which still avaliable to claim

    public int rewardIndex
    {
        get { return Mathf.Clamp(m_rewardIndex, 0, (int)Tier.MAX); }
        set { m_rewardIndex = Mathf.Clamp(value, 0, (int)Tier.MAX); }
    }   // Which level achievement the user is able to claim

    public Tier tier
    {
        get
        {
            // Tier is the count of leading tiers whose progress is exactly 1.0. For example, {1,
            // 1, 0.4} gives GOLD, and {1, 0.5, 1} gives SILVER.
            int index = 0;

            if(null != m_progresses)
            {
                for (int i = 0; i < m_progresses.Length; i++) 
                {
                    if(1.0f == m_progresses[i])
                    {
                        ++index;
                    }
                    else
                    {
                        break;  // Stop the loop once unfinish achievement is found
                    }
                }
            }
            return (Achievement.Tier)index;
        }
    }   // Which level the achievement current is at

    public float progress   // Control current level achievement progress
    {
        get
        {
            // Reads and writes go to the first unfinished tier. At MAX, reads return 1 and writes
            // are ignored.
            return (Tier.MAX == tier) ? 1.0f : m_progresses[(int)tier];
        }
        set
        {
            if(Tier.MAX != tier)
            {
                int tierIndex = (int)tier;
                // Clamping makes a full bar exactly 1.0, which is what tier counts as finished.
                m_progresses[tierIndex] = Mathf.Clamp01(value);
                // The callback receives the tier that was just filled. It fires on every set of 1
                // or more, not only the first one.
                if(value >= 1.0f && null != onProgressionComplete)
                {
                    onProgressionComplete(this, (Tier)tierIndex);
                }
            }
        }
    }

    public float[] progresses
    {
        get { return m_progresses; }
        set { m_progresses = value; }
    }

    public int currentTarget    // Get current level target.
    {
        get
        {
            // This is 0 at MAX, so callers dividing by it must not run at that point.
            return (Tier.MAX == tier) ? 0 : targets[(int)tier];
        }
    }

    public int unclaimedTarget  // Display on popup item for the next level achievement. Therefore if all achievements have been claimed, simply display the max level achievement. BRONZE - SILVER - GOLD - GOLD
    {
        get
        {
            // When rewardIndex is MAX the gold values are shown, because no fourth entry exists.
            return (rewardIndex == (int)Tier.MAX) ? targets[(int)Tier.GOLD] : targets[rewardIndex];
        }
    }

    public int currentReward    // Display on poup item
    {
        get
        {
            return (rewardIndex == (int)Tier.MAX) ? rewards[(int)Tier.GOLD] : rewards[rewardIndex];
        }
    }

    public bool canClaim        // Detemine to display reward collect UI or collected achievement target UI
    {
        get
        {
            // A reward can be claimed while earned tiers outnumber claimed ones. For example, tier
            // GOLD with rewardIndex 1 makes silver claimable.
            return rewardIndex < (int)tier;
        }
    }

    public int Claim()
    {
        if(!canClaim)
        {
            Debug.LogWarning("Achievement " + id + " cannot be claimed either because the progression is not complete or it had reached the maximum tier.");
            return 0;
        }
        else
        {
            // The reward is read before the index advances, so the claimed tier's reward is paid.
            int reward = currentReward;

            // Listeners see rewardIndex already pointing at the next tier.
            ++rewardIndex;

            if(null != onClaimed)
            {
                onClaimed(this, reward);
            }

            return reward;
        }
    }

    public void ReportProgress()
    {
        // Game Center takes a percentage of the whole achievement: the three tiers' bars together.
        float sum = 0f;
        foreach (float p in m_progresses) { sum += p; }
        Social.ReportProgress(gamecenterId, 100.0 * sum / (int)Tier.MAX, null);
    }
}
