using UnityEngine;
using ZenvaVio;

public class AchievementLogic : CustomBehaviour
{
    [SerializeField] Achievement m_achievementData = new Achievement();

    public virtual Achievement achievementData 
    {
        get { return m_achievementData; }
        set { m_achievementData = value; }
    }

    protected virtual void OnEnable()
    {
        // This skips work for achievements that are missing or already complete.
        if(null == achievementData || Achievement.Tier.MAX == achievementData.tier)
        {
            enabled = false;    // Disable this script immediately if the achievment has already been complete all the tier.
        }
    }

    protected void OnProgressionComplete(Achievement _achievement, Achievement.Tier _tier)
    {
        // _tier is the tier just filled; the achievement's own tier reads MAX once all are.
        if(Achievement.Tier.MAX == _achievement.tier)
        {
            enabled = false;
        }
    }

    protected void IncreaseProgress(float _progression)
    {
        // Raw units are converted into a fraction of the current tier target.
        achievementData.progress += _progression / achievementData.currentTarget;
    }
}
