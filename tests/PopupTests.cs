/*
 * Drives the gameplay HUD's popups through the test engine: pausing and the 3-2-1 resume
 * countdown, the continue popup after the last life, the end-of-run result and level-up chain, and
 * the base Popup's own buttons. Each test starts a run and reaches a popup by calling Fall or
 * clicking a button. It then clicks buttons read from private fields with Field and steps frames
 * with Engine.Step. After each step it checks time scale, game state, currency and saved prefs.
 * The static helpers read the GamePlayAttribute and GameController singletons, so they rely on
 * StartRun having built the scene first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

public class PopupTests : GameTest
{
	/// <summary>
	/// Read on every use, so it always follows the instance made by the current run's scene.
	/// </summary>
	static GamePlayAttribute gameData { get { return GamePlayAttribute.instance; } }

	/// <summary>The HUD's popups, inactive ones too.</summary>
	static T Hud<T>() where T : Component
	{
		// Climbs from the pause button to its parent and takes the first T below it, inactive
		// children included, so a popup can be found before it is shown. This assumes the popups
		// share that parent; if no T exists there, the [0] index throws.
		return Object.FindObjectOfType<PauseButton>().transform.parent.GetComponentsInChildren<T>(true)[0];
	}

	/// <summary>What an obstacle does to the last life: takes it and knocks the player back.</summary>
	static void Fall()
	{
		// Lowers life by one and knocks the player back. The tests call it with one life left and
		// expect RETRY and the shown continue popup straight after, with no frame stepped in
		// between.
		gameData.life -= 1;
		GameController.instance.player.Knockback();
	}

	/// <summary>Obstacles shown between _from ahead of the player and playerSafeDistance ahead.</summary>
	static int Ahead(Player _player, float _from)
	{
		// Counts visible obstacles strictly beyond z + _from and up to z + playerSafeDistance.
		// With _from 0 this covers the whole safe zone in front of the player.
		float z = _player.transform.position.z;
		return System.Array.FindAll(Object.FindObjectsOfType<Obstacle>(), o => !o.isHidden
			&& o.transform.position.z > z + _from && o.transform.position.z <= z + gameData.playerSafeDistance).Length;
	}

	[Fact]
	public void PauseStopsTimeAndClosingCountsDownThreeTwoOneBeforeTimeRuns()
	{
		StartRun();
		Engine.Step(5);
		PauseButton pause = Object.FindObjectOfType<PauseButton>();
		Popup popup = Field<Popup>(pause, "m_popup");
		Transform player = GameController.instance.player.transform;

		// The pause is expected to act at once: time scale 0, state PAUSE, popup shown, and ten
		// frames later the player's z unchanged.
		Click(Field<UIButton>(pause, "m_button"));
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(GamePlayAttribute.GameState.PAUSE, gameData.gameState);
		Assert.True(popup.gameObject.activeSelf);
		float z = player.position.z;
		Engine.Step(10);
		Assert.Equal(z, player.position.z);

		// Confirming sets PLAY and hides the popup, but time stays at 0 while the ReplayCountDown
		// runs.
		Click(Field<UIButton>(popup, "m_confirmButton"));
		Assert.Equal(GamePlayAttribute.GameState.PLAY, gameData.gameState);
		Assert.False(popup.gameObject.activeSelf);
		ReplayCountDown countDown = Hud<ReplayCountDown>();
		UILabel label = Field<UILabel>(countDown, "m_counter");
		List<string> shown = new List<string>();
		int frames = 0;
		// The 200-frame cap makes a stuck countdown fail the asserts instead of looping forever;
		// every frame also checks that time is still frozen.
		while (countDown.gameObject.activeSelf && frames < 200)
		{
			// Text is appended only when it changes, so a label held for many frames counts once
			// and the list reads 3, 2, 1.
			if (0 == shown.Count || shown[shown.Count - 1] != label.text) { shown.Add(label.text); }
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(z, player.position.z);
			Engine.Step();
			frames++;
		}
		Assert.Equal(new[] { "3", "2", "1" }, shown);
		// Three seconds at 30 frames a second is 90 frames, with a frame or two of slack at either
		// end.
		Assert.InRange(frames, 89, 92);
		Assert.Equal(1f, Time.timeScale);
		// Two frames with time running must move the player forward, which shows the run really
		// resumed.
		Engine.Step(2);
		Assert.True(player.position.z > z);

		// A delayed count holds time at 0 too, and waits out its delay in real time.
		countDown.CountDown(3, 0.5f);
		// 100 frames is about 3.33 s: past a plain 3 s count, but short of 3.5 s with the 0.5 s
		// delay, so time must still be 0. The next line allows 10 more frames, up to 110.
		Engine.Step(100);
		Assert.Equal(0f, Time.timeScale);
		StepUntil(() => 1f == Time.timeScale, 10);

		// Losing focus leaves the run alone; regaining it during PLAY pauses.
		Engine.Send("OnApplicationFocus", false);
		Assert.Equal(GamePlayAttribute.GameState.PLAY, gameData.gameState);
		Engine.Send("OnApplicationFocus", true);
		Assert.Equal(GamePlayAttribute.GameState.PAUSE, gameData.gameState);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(popup.gameObject.activeSelf);
		NoEngineErrors();
	}

	[Fact]
	public void ContinueWithEnoughMangoesPaysDoublesTheCostAndResumesWhereThePlayerFell()
	{
		StartRun();
		Player player = GameController.instance.player;
		// Waits for an obstacle more than 5 units ahead and within the safe distance, so the later
		// check that none remain ahead shows the continue cleared them.
		StepUntil(() => 0 < Ahead(player, 5f), 600);
		PlayerPersistantData info = PlayerPersistantData.instance;
		// 30 mangoes pays the first cost of 10 and then the doubled cost of 20, ending at 0.
		info.currency = 30;
		ContinuePopup popup = Hud<ContinuePopup>();

		Fall();
		Assert.Equal(GamePlayAttribute.GameState.RETRY, gameData.gameState);
		Assert.True(popup.gameObject.activeSelf);
		// The button shows the current retryCost, which is 10 before any continue.
		Assert.Equal("10", Field<UILabel>(popup, "m_buttonLabel").text);
		UIProgressBar bar = Field<UIProgressBar>(popup, "m_progressBar");
		// 150 frames is half of the 300-frame wait, so the bar is expected near 0.5.
		Engine.Step(150);
		Assert.InRange(bar.value, 0.45f, 0.55f);
		Vector3 fell = player.transform.position;

		Click(Field<UIButton>(popup, "m_confirmButton"));
		// Paying takes 10 from 30 and doubles retryCost to 20 for the next continue.
		Assert.Equal(20, info.currency);
		Assert.Equal(20, GameController.instance.retryCost);
		Assert.Equal(GamePlayAttribute.GameState.PLAY, gameData.gameState);
		Assert.False(popup.gameObject.activeSelf);
		// The player resumes exactly where the knockback left them, with one life back,
		// invincible, and the safe zone ahead emptied.
		Assert.Equal(fell, player.transform.position);
		Assert.Equal(1, gameData.life);
		Assert.True(player.isInvincible);
		Assert.Equal(0, Ahead(player, 0f));
		// The 3-2-1 countdown holds time at 0 for 3 s of real time; invincibility lasts 0.5 s of game time after.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Hud<ReplayCountDown>().gameObject.activeSelf);
		// 80 frames is inside the roughly 90-frame countdown, so time is still frozen and the
		// player has not moved.
		Engine.Step(80);
		Assert.Equal(fell, player.transform.position);
		StepUntil(() => 1f == Time.timeScale, 15);
		Assert.True(player.isInvincible);
		// 16 frames is one more than the 15 frames that 0.5 s takes at 30 frames a second, so
		// invincibility must have run out.
		Engine.Step(16);
		Assert.False(player.isInvincible);
		Assert.True(player.transform.position.z > fell.z);

		// With no screen fader in the scene the continue goes on all the same.
		Object.Destroy(Object.FindObjectOfType<ScreenFader>().gameObject);
		// Destroy takes effect at the end of the frame, so one step is needed before the next
		// fall.
		Engine.Step();
		Fall();
		// Second continue: the label shows 20, paying leaves 20 - 20 = 0, and the cost doubles to
		// 40.
		Assert.Equal("20", Field<UILabel>(popup, "m_buttonLabel").text);
		Click(Field<UIButton>(popup, "m_confirmButton"));
		Assert.Equal(0, info.currency);
		Assert.Equal(40, GameController.instance.retryCost);
		Assert.Equal(GamePlayAttribute.GameState.PLAY, gameData.gameState);
		NoEngineErrors();
	}

	[Fact]
	public void ContinueWithoutEnoughMangoesOpensTheChildWhoseCloseEndsTheRunAtLevelUpsUpToTheMaximum()
	{
		StartRun();
		PlayerPersistantData info = PlayerPersistantData.instance;
		// 5 mangoes is below the cost of 10, so confirm opens the not-enough child without
		// charging.
		info.currency = 5;
		// The high score is out of reach for this run. Level 18 is one below the last level, 19,
		// and the large total score is meant to level up.
		info.highScore = 100000;
		info.level = 18;
		info.totalScore = 10000000;
		ContinuePopup popup = Hud<ContinuePopup>();
		Popup notEnough = Field<Popup>(popup, "m_notEnoughMangoPopup");
		Engine.Step(10);
		Fall();
		Engine.Step(10);
		UIProgressBar bar = Field<UIProgressBar>(popup, "m_progressBar");
		// Kept so the test can show that the bar does not move while the child is open.
		float held = bar.value;

		Click(Field<UIButton>(popup, "m_confirmButton"));
		Assert.Equal(5, info.currency);
		Assert.Equal(10, GameController.instance.retryCost);
		Assert.True(notEnough.gameObject.activeSelf);
		// The wait timer is paused while the child is open: past retryWaitTime nothing times out.
		Engine.Step(330);
		Assert.Equal(GamePlayAttribute.GameState.RETRY, gameData.gameState);
		Assert.Equal(held, bar.value);

		// The child's close reaches the parent, which ends the run: no high score, but a level-up.
		int score = PlayerScore.instance.currentScore;
		Click(Field<UIButton>(notEnough, "m_cancelButton"));
		Assert.False(notEnough.gameObject.activeSelf);
		Assert.False(popup.gameObject.activeSelf);
		// Ending the run stores its score as lastScore and adds it to totalScore.
		Assert.Equal(score, info.lastScore);
		Assert.Equal(10000000 + score, info.totalScore);
		Assert.Equal(GamePlayAttribute.GameState.RESULT, gameData.gameState);
		// With no new high score, no result popup appears and the level-up popup comes next.
		Assert.Null(Object.FindObjectOfType<ResultPopup>());
		Assert.Equal(19, info.level);

		// 19 is the last level: however much xp is left, the next close ends the run.
		Click(Field<UIButton>(Object.FindObjectOfType<LevelUpPopup>(), "m_confirmButton"));
		Assert.Equal(19, info.level);
		Assert.Equal(GamePlayAttribute.GameState.OVER, gameData.gameState);
		NoEngineErrors();
	}

	[Fact]
	public void WaitingOutTheContinueBarEndsTheRunAtOver()
	{
		StartRun();
		GamePlayAttribute data = gameData;
		// A high score out of reach, so the run ends with no new high score to count up.
		PlayerPersistantData.instance.highScore = 100000;
		UIProgressBar bar = Field<UIProgressBar>(Hud<ContinuePopup>(), "m_progressBar");
		Engine.Step(10);
		Fall();
		// The bar starts at 1 and must never rise; last holds the previous frame's value.
		float last = 1f;
		int frames = 0;
		// The 320-frame cap sits a little beyond the 300-frame wait.
		while (GamePlayAttribute.GameState.RETRY == data.gameState && frames < 320)
		{
			Engine.Step();
			frames++;
			Assert.True(bar.value <= last);
			last = bar.value;
		}
		// retryWaitTime is 10 s (300 frames); the popup closes on a counter of exactly 0.
		Assert.InRange(frames, 300, 302);
		Assert.Equal(0f, bar.value);
		Assert.Equal(GamePlayAttribute.GameState.OVER, data.gameState);
		Assert.Equal(PlayerScore.instance.currentScore, PlayerPersistantData.instance.lastScore);
		// State OVER also loads the character info scene.
		Assert.Equal(Scenes.CHARACTER_INFO, Application.loadedLevelName);
		NoEngineErrors();
	}

	[Fact]
	public void EndOfRunCountsTheHighScoreUpThenLevelsUpWhileTheXpSufficesThenSavesAndLeaves()
	{
		StartRun();
		PlayerPersistantData info = PlayerPersistantData.instance;
		Engine.Step(10);
		Fall();
		// A distance of 4000 gives the score, and the new high score, of 4000 that the asserts
		// expect.
		PlayerScore.instance.distance = 4000f;
		int currency = info.currency;
		int mango = gameData.mango;

		// Cancelling the continue ends the run; with a new high score the state goes to RESULT and
		// the result popup counts up.
		Click(Field<UIButton>(Hud<ContinuePopup>(), "m_cancelButton"));
		Assert.Equal(GamePlayAttribute.GameState.RESULT, gameData.gameState);
		UILabel score = Field<UILabel>(Object.FindObjectOfType<ResultPopup>(), "m_scoreLabel");
		Engine.Step(10);
		// After 10 frames the count-up is partway, strictly between 0 and 4000, and the high score
		// is not saved yet.
		Assert.InRange(int.Parse(score.text, System.Globalization.NumberStyles.Number), 1, 3999);
		Assert.Equal(0, info.highScore);
		// One frame of Space skips to the final 4000, formatted with group separators, and saves
		// the high score.
		Engine.SetKey(KeyCode.Space, true);
		Engine.Step();
		Engine.SetKey(KeyCode.Space, false);
		Assert.Equal(4000.ToString("N0"), score.text);
		Assert.Equal(4000, info.highScore);

		// xp 40 leaves level 0 (at 10) and level 1 (at 35), not level 2 (at 75). Shown 1-based.
		string[] shown = { "2 75 + 2%", "3 100 + 4%" };
		// Each confirm closes the popup on screen, first the result and then each level-up, and
		// opens the next level-up while the xp lasts.
		for (int level = 1; level <= 2; level++)
		{
			Click(Field<UIButton>(Object.FindObjectOfType<Popup>(), "m_confirmButton"));
			Engine.Step();
			LevelUpPopup levelUp = Object.FindObjectOfType<LevelUpPopup>();
			Assert.Null(Object.FindObjectOfType<ResultPopup>());
			// The destroyed result popup no longer follows the game state.
			Assert.DoesNotContain(gameData.onStateChange.GetInvocationList(), _d => _d.Target is Object _o && null == _o);
			Assert.Equal(level, info.level);
			// The last five characters, such as " + 2%", keep the comparison clear of the
			// localized words before them.
			string bonus = Field<UILocalize>(levelUp, "m_bonusLabel").GetComponent<UILabel>().text;
			Assert.Equal(shown[level - 1], Field<UILabel>(levelUp, "m_playerLevel").text + " "
				+ Field<UILabel>(levelUp, "m_rewardLabel").text + bonus.Substring(bonus.Length - 5));
		}
		// Both level-ups paid their rewards, 75 and 100 mangoes.
		Assert.Equal(currency + 75 + 100, info.currency);
		// The final confirm ends the run; its log is kept to check the reports sent on the way
		// out.
		string log = Log(() => Click(Field<UIButton>(Object.FindObjectOfType<LevelUpPopup>(), "m_confirmButton")));
		Assert.Equal(GamePlayAttribute.GameState.OVER, gameData.gameState);
		// Each achievement's progress goes to Game Center.
		Assert.Contains("Social.ReportProgress: achievement.running ", log);
		Assert.Contains("Social.ReportProgress: achievement.fb_like ", log);
		// The saved mango count is the starting currency plus 175 from the level-ups plus the
		// run's mangoes.
		Assert.Equal(currency + 175 + mango, PlayerPrefs.GetInt("mango"));
		Assert.Contains("[GoogleAnalytics] game/play/score/4000", log);
		Engine.Step();
		Assert.Equal(Scenes.CHARACTER_INFO, Application.loadedLevelName);
		NoEngineErrors();
	}

	[Fact]
	public void PopupButtonsCloseWithTheirResultAndCallBackBeforeHiding()
	{
		// No scene popup has all three buttons.
		GameObject go = new GameObject("Popup");
		// Components added to an inactive object only wake when it is activated, so the three
		// button fields are filled in before that.
		go.SetActive(false);
		Popup popup = go.AddComponent<Popup>();
		UIButton[] buttons = new UIButton[3];
		string[] fields = { "m_confirmButton", "m_denyButton", "m_cancelButton" };
		for (int i = 0; i < 3; i++)
		{
			buttons[i] = new GameObject(fields[i]).AddComponent<UIButton>();
			buttons[i].transform.parent = go.transform;
			// Scenes.Set writes each private button field by name.
			Scenes.Set(popup, fields[i], buttons[i]);
		}
		go.SetActive(true);
		List<string> closed = new List<string>();
		// Records the result and whether the popup was still active; True in every entry shows the
		// callback runs before hiding.
		popup.onCloseCallback = (_popup, _result) => closed.Add(_result + " " + _popup.gameObject.activeSelf);

		foreach (UIButton button in buttons)
		{
			// Show is needed before every click, since each click hides the popup.
			popup.Show();
			Click(button);
			Assert.False(go.activeSelf);
		}
		Assert.Equal(new[] { "CONFIRMED True", "DENIED True", "CANCELED True" }, closed);
		NoEngineErrors();
	}
}
