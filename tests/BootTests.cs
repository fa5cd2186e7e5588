using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void BootMakesEachServiceOnceAndReachesStartScreen()
	{
		Boot();

		Assert.Single(Object.FindObjectsOfType<PlayerPersistantData>());
		Assert.Equal("PlayerInfo", PlayerPersistantData.instance.name);
		Assert.Single(Object.FindObjectsOfType<AchievementManager>());
		Assert.Single(Object.FindObjectsOfType<SoundManager>());
		Assert.Single(Object.FindObjectsOfType<Option>());
		Assert.Single(Object.FindObjectsOfType<Localization>());
		Assert.Single(Object.FindObjectsOfType<RenderSettingManager>());
		Assert.Single(Object.FindObjectsOfType<ChartboostManager>());
		Assert.Single(Object.FindObjectsOfType<SocialManager>());
		Assert.Single(Object.FindObjectsOfType<AppLiftNativeAd>());
		Assert.Single(Object.FindObjectsOfType<GoogleAnalyticsManager>());
		Assert.Single(Object.FindObjectsOfType<WechatManager>());
		Assert.Single(Object.FindObjectsOfType<AndroidBackButtonManager>());
		// GamePlay was loaded additively and its controller started before StartScreen took over.
		Assert.Equal(Scenes.START_SCREEN, Application.loadedLevelName);
		NoEngineErrors();
	}
}
