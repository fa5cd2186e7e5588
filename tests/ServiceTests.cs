using System;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

public class ServiceTests : GameTest
{
	static SoundManager sound { get { return SoundManager.instance; } }
	static GamePlayAttribute.GameState state { get { return GamePlayAttribute.instance.gameState; } }

	static T One<T>() where T : UnityEngine.Object { return Assert.Single(UnityEngine.Object.FindObjectsOfType<T>()); }

	static UnityEngine.Object[] Services()
	{
		return new UnityEngine.Object[] { One<PlayerPersistantData>(), One<AchievementManager>(), One<SoundManager>(), One<Option>(),
			One<Localization>(), One<RenderSettingManager>(), One<ChartboostManager>(), One<SocialManager>(), One<AppLiftNativeAd>(),
			One<GoogleAnalyticsManager>(), One<WechatManager>(), One<AndroidBackButtonManager>() };
	}

	static UIButton Button(string _name)
	{
		return Array.Find(UnityEngine.Object.FindObjectsOfType<UIButton>(), b => b.name == _name);
	}

	static void Back()
	{
		Engine.SetKey(KeyCode.Escape, true);
		Engine.Step();
		Engine.SetKey(KeyCode.Escape, false);
	}

	// J1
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

	// J21
	[Fact]
	public void MusicAndEffectsFollowTheScreensTheRunAndItsPopups()
	{
		Boot();
		Engine.Step();
		Assert.True(SoundPlayer.IsBgmPlaying(Bgm.START_SCREEN));
		PlayerPersistantData.instance.totalScore = 1000;
		Load(Scenes.GAMEPLAY);
		Assert.True(SoundPlayer.IsBgmPlaying(Bgm.GAME_PLAY));
		Assert.False(SoundPlayer.IsBgmPlaying(Bgm.START_SCREEN));

		PlayerScore.instance.dribbleBonus = 300;
		GamePlayAttribute.instance.life = 0;
		StepUntil(() => state == GamePlayAttribute.GameState.RETRY, 3);
		Assert.Contains(SoundFx.UI_CONTINUE, sound.playingSfx);
		float retryAt = Time.time;
		StepUntil(() => sound.playingSfx.Contains(SoundFx.COUNT_DOWN), 200);
		Assert.InRange(Time.time - retryAt, GameController.instance.retryWaitTime - 5.1f, GameController.instance.retryWaitTime - 4.9f);

		// Giving up leaves RETRY (the warning stops) for the new high score's result popup.
		Click(Button("GiveUp"));
		StepUntil(() => sound.playingSfx.Contains(SoundFx.RUNNING_SCORE), 3);
		Assert.Equal(GamePlayAttribute.GameState.RESULT, state);
		Assert.DoesNotContain(SoundFx.COUNT_DOWN, sound.playingSfx);
		Engine.SetKey(KeyCode.Space, true);
		Engine.Step();
		Engine.SetKey(KeyCode.Space, false);
		Assert.DoesNotContain(SoundFx.RUNNING_SCORE, sound.playingSfx);
		Assert.Contains(SoundFx.TOP_SCORE, sound.playingSfx);
		Assert.DoesNotContain(SoundFx.LEVEL_UP, sound.playingSfx);
		Click(Button("OK"));
		Assert.DoesNotContain(SoundFx.TOP_SCORE, sound.playingSfx);
		Assert.Contains(SoundFx.LEVEL_UP, sound.playingSfx);

		GameObject button = new GameObject("Button");
		button.AddComponent<ButtonSfx>().SendMessage("OnPress", false);
		Assert.DoesNotContain(SoundFx.UI_BUTTON, sound.playingSfx);
		button.SendMessage("OnPress", true);
		Assert.Contains(SoundFx.UI_BUTTON, sound.playingSfx);
		NoEngineErrors();
	}

	// J22
	[Fact]
	public void NavigationButtonsLoadTheirLevelsAskFirstAndOpenTheStore()
	{
		Boot();
		Click(Button("Play"));
		Assert.False(ChartboostManager.instance.interstitialPending);
		Engine.Step();
		Assert.Equal(Scenes.GAMEPLAY, Application.loadedLevelName);

		HomeButton home = null;
		Popup ask = null;
		Engine.Build(() => {
			ask = new GameObject("Ask").AddComponent<Popup>();
			foreach (string field in new string[] { "m_confirmButton", "m_cancelButton" })
			{
				UIButton b = new GameObject(field).AddComponent<UIButton>();
				b.transform.parent = ask.transform;
				Scenes.Set(ask, field, b);
			}
			ask.gameObject.SetActive(false);
			home = new GameObject("Home").AddComponent<HomeButton>();
			Scenes.Set(home, "m_confirmationPopup", ask);
		});
		home.OnPressed();
		Assert.True(ask.gameObject.activeSelf);
		Click(Button("m_cancelButton"));
		Engine.Step(2);
		Assert.False(ask.gameObject.activeSelf);
		Assert.Equal(Scenes.GAMEPLAY, Application.loadedLevelName);
		home.OnPressed();
		Click(Button("m_confirmButton"));
		Engine.Step();
		Assert.Equal(Scenes.START_SCREEN, Application.loadedLevelName);

		// CharacterInfo's Home button is its back button: the back key loads StartScreen after an interstitial.
		Load(Scenes.CHARACTER_INFO);
		Back();
		Assert.True(ChartboostManager.instance.interstitialPending);
		Assert.Equal(Scenes.START_SCREEN, Application.loadedLevelName);

		Assert.Contains("Application.OpenURL: market://details?id=", Log(() => new GameObject("Rate").AddComponent<RateButton>().OnPressed()));
		NoEngineErrors();
	}

	[Fact]
	public void SameMusicRestartsOnlyOnReplayAndEmptyIdsPlayNothing()
	{
		Boot();
		Engine.Step();
		int starts = sound.bgmStarts;
		// CharacterInfo's BgmPlayer asks for the music already playing, without replay.
		Load(Scenes.CHARACTER_INFO);
		Assert.Equal(starts, sound.bgmStarts);
		SoundPlayer.PlayBgm(Bgm.START_SCREEN, true);
		Assert.Equal(starts + 1, sound.bgmStarts);

		int sfx = sound.playingSfx.Count;
		SoundPlayer.PlayBgm(string.Empty, true);
		SoundPlayer.PlaySfx(string.Empty);
		Assert.Equal(starts + 1, sound.bgmStarts);
		Assert.True(SoundPlayer.IsBgmPlaying(Bgm.START_SCREEN));
		Assert.Equal(sfx, sound.playingSfx.Count);

		SoundPlayer.PlaySfx(SoundFx.KICK);
		Assert.Contains(SoundFx.KICK, sound.playingSfx);
		SoundPlayer.StopSfx(SoundFx.KICK);
		Assert.DoesNotContain(SoundFx.KICK, sound.playingSfx);
		SoundPlayer.StopBgm(Bgm.GAME_PLAY);
		Assert.True(SoundPlayer.IsBgmPlaying(Bgm.START_SCREEN));
		SoundPlayer.StopBgm(Bgm.START_SCREEN);
		Assert.False(SoundPlayer.IsBgmPlaying(Bgm.START_SCREEN));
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
