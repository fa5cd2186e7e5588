using System;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

public class ServiceTests : GameTest
{
	static GamePlayAttribute.GameState state { get { return GamePlayAttribute.instance.gameState; } }

	static T One<T>() where T : UnityEngine.Object { return Assert.Single(UnityEngine.Object.FindObjectsOfType<T>()); }

	static UnityEngine.Object[] Services()
	{
		return new UnityEngine.Object[] { One<PlayerPersistantData>(), One<AchievementManager>(), One<SoundManager>(), One<Option>(),
			One<Localization>(), One<RenderSettingManager>(), One<ChartboostManager>(), One<SocialManager>(), One<AppLiftNativeAd>(),
			One<GoogleAnalyticsManager>(), One<WechatManager>(), One<AndroidBackButtonManager>() };
	}

	/// <summary>Runs the action and checks the sounds it started and stopped ("sfx UI_BUTTON", "stop UI_COUNTDOWN").</summary>
	static void Sounds(Action _action, params string[] _sounds)
	{
		string log = Log(_action);
		foreach (string sound in _sounds) { Assert.Contains("[Sound] " + sound, log); }
	}

	static void Back()
	{
		Engine.SetKey(KeyCode.Escape, true);
		Engine.Step();
		Engine.SetKey(KeyCode.Escape, false);
	}

	[Fact]
	public void BootMakesEachServiceOnceStartsGamePlayThenStartScreenAndServicesLiveOn()
	{
		Application.LoadLevel(Scenes.BOOT);
		bool startedInBoot = false;
		StepUntil(() => {
			// GamePlay joins the boot scene (additive) and its controller sets PLAY before StartScreen replaces both.
			startedInBoot |= Application.loadedLevelName == Scenes.BOOT && null != UnityEngine.Object.FindObjectOfType<SytemInit>()
				&& null != GamePlayAttribute.instance && state == GamePlayAttribute.GameState.PLAY;
			return Application.loadedLevelName == Scenes.START_SCREEN;
		}, 30);
		Assert.True(startedInBoot);
		Assert.True(null == GameController.instance);

		UnityEngine.Object[] services = Services();
		Assert.Equal("PlayerInfo", PlayerPersistantData.instance.name);
		Load(Scenes.GAMEPLAY);
		Load(Scenes.CHARACTER_INFO);
		Assert.Equal(services, Services());
		NoEngineErrors();
	}

	[Fact]
	public void MusicAndEffectsFollowTheScreensTheRunAndItsPopups()
	{
		Sounds(Boot, "bgm " + Bgm.START_SCREEN);
		// CharacterInfo's BgmPlayer asks for the music playing, which goes on; only a replay restarts it.
		Assert.DoesNotContain("[Sound] bgm", Log(() => Load(Scenes.CHARACTER_INFO)));
		Sounds(() => SoundPlayer.PlayBgm(Bgm.START_SCREEN, true), "bgm " + Bgm.START_SCREEN);
		PlayerPersistantData.instance.totalScore = 1000;
		Sounds(() => { Click(Button("Play")); Engine.Step(3); }, "sfx " + SoundFx.UI_BUTTON, "bgm " + Bgm.GAME_PLAY);

		// The whistle, then the warning retryWaitTime - 5 s later.
		PlayerScore.instance.dribbleBonus = 300;
		GamePlayAttribute.instance.life = 0;
		Sounds(() => StepUntil(() => state == GamePlayAttribute.GameState.RETRY, 3), "sfx " + SoundFx.UI_CONTINUE);
		int warning = (int)((GameController.instance.retryWaitTime - 5f) / Engine.frameTime);
		Assert.DoesNotContain(SoundFx.COUNT_DOWN, Log(() => Engine.Step(warning - 2)));
		Sounds(() => Engine.Step(4), "sfx " + SoundFx.COUNT_DOWN);

		// Giving up stops the warning for the new high score's result popup: a key skips the count.
		Sounds(() => { Click(Button("GiveUp")); Engine.Step(3); }, "stop " + SoundFx.COUNT_DOWN, "sfx " + SoundFx.RUNNING_SCORE);
		Engine.SetKey(KeyCode.Space, true);
		Sounds(() => Engine.Step(), "stop " + SoundFx.RUNNING_SCORE, "sfx " + SoundFx.TOP_SCORE);
		Engine.SetKey(KeyCode.Space, false);
		Sounds(() => Click(Button("OK")), "stop " + SoundFx.TOP_SCORE, "sfx " + SoundFx.LEVEL_UP);
		NoEngineErrors();
	}

	[Fact]
	public void NavigationButtonsLoadTheirLevelsAskFirstAndOpenTheStore()
	{
		Boot();
		Assert.Contains("Application.OpenURL: market://details?id=", Log(() => Click(Button("Rate"))));
		Assert.DoesNotContain("[Chartboost] ShowInterstitial", Log(() => { Click(Button("Play")); Engine.Step(2); }));
		Assert.Equal(Scenes.GAMEPLAY, Application.loadedLevelName);

		// The pause popup's Home asks first: No stays, Yes goes to StartScreen.
		Click(Button("PauseButton"));
		Click(Button("Home"));
		Click(Button("No"));
		Engine.Step(2);
		Assert.Equal(Scenes.GAMEPLAY, Application.loadedLevelName);
		Click(Button("Home"));
		Click(Button("Yes"));
		Engine.Step();
		Assert.Equal(Scenes.START_SCREEN, Application.loadedLevelName);

		// CharacterInfo's Home button is its back button: the back key loads StartScreen after an interstitial.
		Load(Scenes.CHARACTER_INFO);
		Assert.Contains("[Chartboost] ShowInterstitial", Log(Back));
		Assert.Equal(Scenes.START_SCREEN, Application.loadedLevelName);

		// A button's click effect goes on the layer its mask names.
		ButtonClickFX fx = new GameObject("Button").AddComponent<ButtonClickFX>();
		fx.m_particlePrefab = Engine.Prefab("Sparkle");
		fx.m_effectsLayer = 1 << 5;
		fx.OnClick();
		Assert.Equal(5, GameObject.Find("Sparkle(Clone)").layer);
		NoEngineErrors();
	}

	[Fact]
	public void BackKeyPressesTheLastRegisteredButtonThenTheOneBefore()
	{
		Boot();
		int[] clicks = new int[2];
		IAndroidBackButton[] buttons = new IAndroidBackButton[2];
		for (int i = 0; i < 2; i++)
		{
			int n = i;
			buttons[i] = new GameObject("Back" + i).AddComponent<IAndroidBackButton>();
			buttons[i].GetComponent<UIButton>().onClick.Add(new EventDelegate(() => clicks[n]++));
		}
		Back();
		Assert.Equal(new int[] { 0, 1 }, clicks);
		buttons[1].enabled = false;
		Back();
		Assert.Equal(new int[] { 1, 1 }, clicks);
		// Registering again makes a button the last one.
		buttons[1].enabled = true;
		buttons[0].enabled = false;
		buttons[0].enabled = true;
		Back();
		Assert.Equal(new int[] { 2, 1 }, clicks);
		NoEngineErrors();
	}
}
