/*
 * Adds each frame's step distance as a share of the current tier's target.
 */
using UnityEngine;

public class RunningAchievement : AchievementLogic
{
    void Update()
    {
        if(null == GamePlayAttribute.instance)
        {
            return;
        }

        IncreaseProgress(GamePlayAttribute.instance.stepDistance);
    }
}
