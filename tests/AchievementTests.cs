using System.Linq;
using System.Text.RegularExpressions;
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
		Assert.True(note.gameObject.activeSelf);
		Assert.Contains("1000", ((UILabel)Scenes.Get(note, "m_messages")).text);

		int currency = PlayerPersistantData.instance.currency;
		Load(Scenes.START_SCREEN);
		Click(Button("Achievements"));
		Engine.Step();
		AchievementPopupItem[] rows = Object.FindObjectOfType<AchievementPopup>().GetComponentsInChildren<AchievementPopupItem>();
		// FB_LIKE stays hidden below its high score.
		Assert.True(Get("FB_LIKE").hidden);
		Assert.Equal(AchievementManager.instance.achievements.Length - 1, rows.Length);
		UIButton claim = rows.Select(_r => Field<UIButton>(_r, "m_claimButton")).Single(_b => _b.isEnabled);
		Click(claim);
		Assert.Equal(currency + db.GetRewards("RUNNING")[0], PlayerPersistantData.instance.currency);
		Assert.Equal(1, running.rewardIndex);
		Assert.Equal(1, PlayerPrefs.GetInt("achievement.RUNNING.reward"));
		Assert.False(claim.isEnabled);
		NoEngineErrors();
	}

	[Fact]
	public void RoundsFriendsAndHighScoreMoveTheirAchievements()
	{
		StartRun();
		// The end of a round, as EndGameUIController sets it.
		GamePlayAttribute.instance.gameState = GamePlayAttribute.GameState.OVER;
		Assert.Equal(1f / 5f, Get("RUN_X_TIME").progress);

		// Five Facebook friends finish bronze (5) and count toward silver (20).
		Facebook.FB.AddUser("1", "Me", string.Empty);
		Facebook.FB.loginAs = "1";
		Facebook.FB.Login();
		PlayerPersistantData.instance.socialData.friends = Enumerable.Range(0, 5).Select(_i => new PlayerInfo()).ToList();
		// Turned off and on again, the like's logic still opens the page once a claim.
		FBLikeAchievement logic = Object.FindObjectOfType<FBLikeAchievement>();
		logic.enabled = false;
		logic.enabled = true;
		// A high score of 2000 unlocks the Facebook like: every tier done, gold to claim.
		PlayerPersistantData.instance.highScore = 2000;
		Engine.Step(2);
		Assert.Equal(Achievement.Tier.SILVER, Get("FB_FRIEND").tier);
		Assert.Equal(5f / 20f, Get("FB_FRIEND").progress);
		Achievement like = Get("FB_LIKE");
		Assert.False(like.hidden);
		Assert.Equal(Achievement.Tier.MAX, like.tier);
		int claimed = 0;
		Assert.Single(Regex.Matches(Log(() => claimed = like.Claim()), Regex.Escape("Application.OpenURL: " + SocialManager.FB_PAGE_URL)));
		Assert.Equal(500, claimed);
		Assert.False(like.canClaim);
		// An absent achievement is set without error.
		logic.achievementData = null;
		NoEngineErrors();
	}

	[Fact]
	public void RunningCountsOnlyTheDistanceRunInPlay()
	{
		StartRun();
		// With no steering the run meets an obstacle and waits in RETRY for the continue popup.
		StepUntil(() => GamePlayAttribute.GameState.RETRY == GamePlayAttribute.instance.gameState, 900);
		Engine.Step(60);
		Assert.Equal(PlayerScore.instance.distance / 1000f, Get("RUNNING").progress, 3);
		NoEngineErrors();
	}

	[Fact]
	public void MangoesOfEveryGamePlayVisitCount()
	{
		StartRun();
		StepUntil(() => GamePlayAttribute.instance.mango >= 5, 300);
		int first = GamePlayAttribute.instance.mango;
		Load(Scenes.CHARACTER_INFO);
		Load(Scenes.GAMEPLAY);
		StepUntil(() => GamePlayAttribute.instance.mango >= 5, 300);
		Assert.Equal((first + GamePlayAttribute.instance.mango) / 100f, Get("MANGO_COLLECTING").progress, 3);
		NoEngineErrors();
	}

	[Fact]
	public void ProgressFillsTiersInOrderAndOnlyFinishedTiersAreClaimed()
	{
		Achievement a = new Achievement();
		a.rewards = new[] { 100, 300, 1000 };
		int done = -1;
		a.onProgressionComplete += (_a, _t) => done = (int)_t;
		a.progress = 0.5f;
		Assert.Equal(Achievement.Tier.BRONZE, a.tier);
		Assert.False(a.canClaim);
		Assert.Equal(0, a.Claim());
		// A full bar moves to the next tier; what goes over is not carried.
		a.progress = 1.5f;
		Assert.Equal(Achievement.Tier.SILVER, a.tier);
		Assert.Equal((int)Achievement.Tier.BRONZE, done);
		Assert.Equal(new[] { 1f, 0f, 0f }, a.progresses);
		Assert.Equal(100, a.Claim());
		Assert.False(a.canClaim);
		a.progress = 1f;
		a.progress = 1f;
		Assert.Equal(Achievement.Tier.MAX, a.tier);
		Assert.Equal((int)Achievement.Tier.GOLD, done);
		// At MAX the bar reads full and takes nothing more.
		a.progress = 0.5f;
		Assert.Equal(1f, a.progress);
		Assert.Equal(300, a.Claim());
		Assert.Equal(1000, a.Claim());
		Assert.Equal(0, a.Claim());
		Assert.Equal(3, a.rewardIndex);
	}
}
