/*
 * Each frame while the social and player singletons exist, sets the current tier's progress to the
 * friend count over that tier's target when connected to Facebook, and turns itself off after the
 * last tier.
 */
using UnityEngine;

public class FBFriendAchievement : AchievementLogic
{    
    void Update()
    {
        if(null != SocialManager.instance && null != PlayerPersistantData.instance)
        {
            if(Achievement.Tier.MAX == achievementData.tier)
            {
                enabled = false;
                return;
            }

            if(SocialManager.instance.IsConnectedToFB() && null != PlayerPersistantData.instance.socialData && null != PlayerPersistantData.instance.socialData.friends)
            {
                int numFriends = PlayerPersistantData.instance.socialData.friends.Count;
                // The setter clamps to 1 and advances the tier; for example, 30 friends against a
                // bronze target of 10 fills bronze, and the next frame measures silver.
                achievementData.progress = (float)numFriends / achievementData.targets[(int)achievementData.tier];
                Debug.Log(string.Format("Unlocked FB Friends achievement. Target: {0}, NumFriend: {1}", achievementData.targets[(int)achievementData.tier], numFriends));
            }
        }
    }
}
