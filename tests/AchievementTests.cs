using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using ZenvaVio;

public class AchievementTests : GameTest
{
	private static Achievement Get(string _id)
	{
		return AchievementManager.instance.achievements.First(_a => _a.id == _id);
	}

	/// <summary>
	/// The achievements popup as its prefab would be (no scene holds it): a scroll view with a grid,
	/// and a row prefab whose claim button calls OnClaim. Opened as a popup button does.
	/// </summary>
	private static AchievementPopup OpenPopup()
	{
		GameObject go = Engine.Prefab("AchievementPopup");
		UIScrollView view = Engine.Prefab("ScrollView", go.transform).AddComponent<UIScrollView>();
		UIGrid grid = Engine.Prefab("Grid", view.transform).AddComponent<UIGrid>();
		AchievementPopupItem row = Engine.Prefab("Row").AddComponent<AchievementPopupItem>();
		Transform t = row.transform;
		UIButton claim = Engine.Prefab("Claim", t).AddComponent<UIButton>();
		claim.onClick.Add(new EventDelegate(row, "OnClaim"));
		Scenes.Set(row, "m_claimButton", claim, "m_stars", new[] { Engine.Prefab("Star", t).AddComponent<UISprite>() },
			"m_descriptions", Engine.Prefab("Description", t).AddComponent<UILabel>(), "m_rewardLabel", Engine.Prefab("Reward", t).AddComponent<UILabel>(),
			"m_progressLabel", Engine.Prefab("Progress", t).AddComponent<UILabel>());
		AchievementPopup popup = Scenes.Set(go.AddComponent<AchievementPopup>(), "m_popupItemPrefab", row, "m_popupItemRoot", grid, "m_scrollViewPanel", view);
		popup = Object.Instantiate(popup) as AchievementPopup;
		popup.Show();
		Engine.Step();
		return popup;
	}

	[Fact]
	public void FinishedTierIsSavedAnnouncedAndClaimedFromThePopup()
	{
		// Only RUNNING was ever saved: 1% short of its bronze target.
		PlayerPrefs.SetFloat("achievement.RUNNING.progress0", 0.99f);
		Boot();
		TrainingDb db = Singleton<TrainingDb>.instance;
		Assert.Equal(db.ids.OrderBy(_id => _id), AchievementManager.instance.achievements.Select(_a => _a.id).OrderBy(_id => _id));
		Achievement running = Get("RUNNING");
		Assert.Equal(db.GetTargets("RUNNING"), running.targets);
		Assert.Equal(Achievement.Tier.BRONZE, running.tier);

		Load(Scenes.GAMEPLAY);
		StepUntil(() => Achievement.Tier.SILVER == running.tier, 90);
		Assert.Equal(1f, PlayerPrefs.GetFloat("achievement.RUNNING.progress0"));
		NotificationMessage note = Object.FindObjectOfType<NotificationMessage>();
		Assert.Contains("1000", ((UILabel)Scenes.Get(note, "m_messages")).text);

		int currency = PlayerPersistantData.instance.currency;
		AchievementPopup popup = OpenPopup();
		AchievementPopupItem[] rows = popup.GetComponentsInChildren<AchievementPopupItem>();
		// FB_LIKE stays hidden below its high score.
		Assert.Equal(AchievementManager.instance.achievements.Count(_a => !_a.hidden), rows.Length);
		Assert.Equal(6, rows.Length);
		UIButton claim = rows.Select(_r => (UIButton)Scenes.Get(_r, "m_claimButton")).Single(_b => _b.isEnabled);
		Click(claim);
		Assert.Equal(currency + db.GetRewards("RUNNING")[0], PlayerPersistantData.instance.currency);
		Assert.Equal(1, running.rewardIndex);
		Assert.Equal(1, PlayerPrefs.GetInt("achievement.RUNNING.reward"));
		Assert.False(claim.isEnabled);
		NoEngineErrors();
	}
}
