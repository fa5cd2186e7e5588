/*
 * Plays the GamePlay scene through the test engine to check the run itself: start-up order,
 * keyboard, mouse and touch steering, lane limits, track recycling, mango pickup, hits, speed-up,
 * and the obstacle and coin pools. Run starts a run and caches the player and the game data in
 * fields that Pos and PutAhead read. A test must therefore call Run, or set those fields itself as
 * the first test does, before using them. Input goes in through Engine.SetKey, SetMouse and
 * SetTouches followed by frame steps, and private state is read by name with Scenes.Get and Field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using ZenvaVio;
using Object = UnityEngine.Object;
using Dir = InputHandler.InputDirection;
using State = CharacterData.State;

/// <summary>
/// The run: start, steering, track, mangoes, obstacles and speed-up, through the GamePlay scene.
/// </summary>
public class RunTests : GameTest
{
	/// <summary>
	/// Null until Run or the test sets it.
	/// </summary>
	Player m_player;
	GamePlayAttribute m_data;

	Vector3 Pos { get { return m_player.transform.position; } }

	void Run()
	{
		StartRun();
		m_player = GameController.instance.player;
		m_data = GamePlayAttribute.instance;
	}

	/// <summary>Presses a key for one frame, then runs the rest of _frames.</summary>
	static void Press(KeyCode _key, int _frames = 1)
	{
		// The key is down for exactly one frame, so the handler sees a single press; the frame
		// count in all is _frames.
		Engine.SetKey(_key, true);
		Engine.Step();
		Engine.SetKey(_key, false);
		Engine.Step(_frames - 1);
	}

	static string Label<T>() where T : Object
	{
		// Reads the text of the m_label field of the first T in the scene; the cast throws if that
		// field is not a UILabel.
		return ((UILabel)Scenes.Get(Object.FindObjectOfType<T>(), "m_label")).text;
	}

	[Fact]
	public void RunStartsPlayerThenRefereeAndScoresTheDistance()
	{
		// The level is set between Boot and Load, so the run reads level 2 for its score bonus.
		Boot();
		PlayerPersistantData.instance.level = 2;
		Load(Scenes.GAMEPLAY, 2);
		GameController game = GameController.instance;
		m_player = game.player;
		m_data = GamePlayAttribute.instance;
		Referee referee = Object.FindObjectOfType<Referee>();
		foreach (System.Type t in new[] { typeof(CoinManager), typeof(ItemManager), typeof(LevelManager), typeof(ObstacleManager) })
		{
			// Each manager must exist exactly once and sit under the _GamePlay object.
			Assert.Equal("_GamePlay", ((Component)Assert.Single(Object.FindObjectsOfType(t))).transform.parent.name);
		}
		Assert.Equal(GamePlayAttribute.GameState.PLAY, m_data.gameState);
		Assert.True(m_player.enabled);
		Assert.Equal(game.posStart, Pos);
		// The referee is still off on the first frame and is on, at refereeStart, after one step,
		// so the player starts before the referee.
		Assert.False(referee.enabled);
		// Level 2's score bonus is 4%.
		Assert.Equal(0.04f, PlayerScore.instance.levelBonus);

		Engine.Step();
		Assert.True(referee.enabled);
		Assert.Equal(game.refereeStart, referee.transform.position);
		// With distanceMultiplier 2 the score's distance grows twice as fast as z; for example 5
		// units of z add 10. The sum is compared to 3 decimals.
		m_data.distanceMultiplier = 2;
		Engine.Step(2);
		float z = Pos.z, distance = PlayerScore.instance.distance;
		Engine.Step(10);
		Assert.True(Pos.z > z);
		Assert.Equal((Pos.z - z) * 2, PlayerScore.instance.distance - distance, 3);
		// The referee keeps between 3 and 3.2 units behind the player.
		Assert.InRange(Pos.z - referee.transform.position.z, 3f, 3.2f);
		Assert.Same(m_player.cameraRoot, GamePlayCamera.instance.cameraFollow.target);
		Assert.Equal(m_player.cameraRoot.position, GamePlayCamera.instance.transform.position);
		// A wall clone sits just behind the player, within 0.2 units.
		Assert.InRange(GameObject.Find("WallLeft(Clone)").transform.position.z, Pos.z - 0.2f, Pos.z);

		// Standing still: the step drops to 0, then five frames of it read as stuck.
		m_player.enabled = false;
		StepUntil(() => m_data.stepDistance == 0, 3);
		Engine.Step(4);
		Assert.False(m_data.isPlayerStuck);
		Engine.Step();
		Assert.True(m_data.isPlayerStuck);
		Assert.True(PlayerScore.instance.currentScore > 0);
		// The distance counter shows the plain current score.
		Assert.Equal(PlayerScore.instance.currentScore.ToString(), Label<DistanceCounter>());
		NoEngineErrors();
	}

	[Fact]
	public void KeysStrafeJumpLandFastAndSlide()
	{
		Run();
		// One press of D moves the player one lane right, from index 2 to 3, and 11 frames let the
		// move finish.
		Press(KeyCode.D, 11);
		Assert.Equal(Lane.POSITIONS[3], Pos.x);
		// Four frames into the jump the player is above 0.5.
		Press(KeyCode.W, 4);
		Assert.True(Pos.y > 0.5f);
		Assert.Equal(State.JUMP, m_player.state);
		// DOWN in the air lands at once; on the ground it slides.
		Press(KeyCode.S);
		Assert.Equal(0f, Pos.y);
		Assert.Equal(State.RUN, m_player.state);
		Press(KeyCode.S);
		Assert.Equal(State.SLIDE, m_player.state);
		// Strafing also works from a slide, back to lane index 2.
		Press(KeyCode.A, 11);
		Assert.Equal(Lane.POSITIONS[2], Pos.x);
		NoEngineErrors();
	}

	[Fact]
	public void LanesEndAtTheOuterOnesAndAnUnusedDirectionExpires()
	{
		Run();
		// The third D finds no lane and waits in the queue; once A has moved the player it is taken.
		Press(KeyCode.D);
		Press(KeyCode.D);
		Press(KeyCode.D);
		// Trace: lane 2, D to 3, D to 4, the third D waits, A goes back to 3, and the waiting D
		// takes it to 4 again.
		Press(KeyCode.A, 25);
		Assert.Equal(Lane.POSITIONS[4], Pos.x);
		// After 0.2 s it is gone.
		Press(KeyCode.D, 7);
		Press(KeyCode.A, 11);
		Assert.Equal(Lane.POSITIONS[3], Pos.x);
		// Five presses of A from lane 3 stop at the left edge, lane 0; the extra presses go unused
		// within the 30 frames.
		for (int i = 0; i < 5; i++) { Press(KeyCode.A); }
		Engine.Step(30);
		Assert.Equal(Lane.POSITIONS[0], Pos.x);
		NoEngineErrors();
	}

	/// <summary>
	/// Drags from the screen centre by (_x, _y): the mouse through a move frame, a touch released
	/// without one. Returns the direction the handler gave.
	/// </summary>
	static Dir Swipe(PointerInputHandler _handler, float _x, float _y)
	{
		// The callback keeps the last direction given and returns true; NONE remains if no swipe
		// was seen.
		Dir given = Dir.NONE;
		_handler.inputReceiverCallback = d => { given = d; return true; };
		// (320, 480) is taken as the screen centre.
		Vector2 from = new Vector2(320f, 480f), to = from + new Vector2(_x, _y);
		// The mouse path holds the button at the new point for a frame. The touch path sends Began
		// and Stationary at the start and Ended at the new point, with no Moved phase.
		if (_handler is MouseInputHandler)
		{
			Engine.SetMouse(0, true, from);
			Engine.Step();
			Engine.SetMouse(0, true, to);
			Engine.Step();
			Engine.SetMouse(0, false, to);
			Engine.Step();
		}
		else
		{
			foreach (Touch t in new[] { new Touch(from, TouchPhase.Began), new Touch(from, TouchPhase.Stationary), new Touch(to, TouchPhase.Ended) })
			{
				Engine.SetTouches(t);
				Engine.Step();
			}
		}
		return given;
	}

	[Fact]
	public void SwipesPastTheThresholdGoByDiagonalSectors()
	{
		Run();
		MouseInputHandler mouse = m_player.GetComponent<MouseInputHandler>();
		TouchInputHandler touch = m_player.GetComponent<TouchInputHandler>();
		// A swipe takes 20 pixels, the handlers' own threshold.
		Assert.Equal(Dir.NONE, Swipe(mouse, 15f, 0f));
		// Diagonals go by the larger axis: (100, 90) is right and (90, 100) is up.
		Assert.Equal(Dir.RIGHT, Swipe(mouse, 100f, 90f));
		Assert.Equal(Dir.UP, Swipe(mouse, 90f, 100f));
		Assert.Equal(Dir.LEFT, Swipe(mouse, -100f, 90f));
		Assert.Equal(Dir.DOWN, Swipe(mouse, -90f, -100f));
		Assert.Equal(Dir.NONE, Swipe(touch, 0f, -15f));
		// (10, -40) passes the threshold on y, so it is down.
		Assert.Equal(Dir.DOWN, Swipe(touch, 10f, -40f));
		Assert.Equal(Dir.LEFT, Swipe(touch, -100f, -90f));
		NoEngineErrors();
	}

	[Fact]
	public void TrackFillsAheadAndReusesWhatTheCameraPassed()
	{
		Run();
		System.Delegate[] offered = CoinManager.instance.coinPlaceCallback.GetInvocationList();
		// Each coin spot is offered to ItemManager first and then to KickOffBonusManager.
		Assert.Equal(new object[] { ItemManager.instance, KickOffBonusManager.instance }, offered.Select(d => d.Target));
		// The first large obstacle under _Obstacle is followed until it is stashed and placed
		// again.
		Obstacle block = GameObject.Find("_Obstacle").GetComponentsInChildren<Obstacle>().First(o => Obstacle.ObjectSize.LARGE == o.size);
		float blockZ = block.transform.position.z;
		// The first stretch's hurdle rides a moving parent with three coins, down the outer right lane.
		MovingObject mover = Object.FindObjectOfType<MovingObject>();
		LevelObject[] riders = mover.GetComponentsInChildren<LevelObject>();
		Assert.Equal(new[] { 1, 3 }, new[] { riders.Count(o => o is Obstacle), riders.Count(o => o is Coin) });
		float moverZ = mover.transform.position.z;

		// The outer lane is clear of the layouts' blocks and coins.
		Press(KeyCode.A);
		Press(KeyCode.A);
		m_data.speed = 30f;
		StepUntil(() => block.isHidden, 60);
		StepUntil(() => !block.isHidden, 100);
		// The block is reused more than 100 units past where it first stood.
		Assert.True(block.transform.position.z > blockZ + 100f);
		// Passed by the camera, the moving parent let go of its riders and went.
		Assert.True(null == mover);
		Assert.All(riders, o => Assert.True(o.isHidden || o.transform.position.z > moverZ + 100f));
		float camera = GamePlayCamera.instance.transform.position.z;
		// Objects below y -100 count as stashed, so only placed objects are checked.
		LevelObject[] shown = Object.FindObjectsOfType<LevelObject>().Where(o => !o.isHidden && o.transform.position.y > -100f).ToArray();
		// Everything shown is at most 2 units behind the camera.
		Assert.All(shown, o => Assert.True(o.transform.position.z > camera - 2f, o.name + " passed and not stashed"));
		// The track has been filled with coins beyond 60 and obstacles beyond 120 ahead of the
		// player.
		Assert.Contains(shown, o => o is Coin && o.transform.position.z > Pos.z + 60f);
		Assert.Contains(shown, o => o is Obstacle && o.transform.position.z > Pos.z + 120f);
		Assert.Equal(GamePlayAttribute.GameState.PLAY, m_data.gameState);
		NoEngineErrors();
	}

	[Fact]
	public void CoinsPayMangoesWithAComboOfSounds()
	{
		Run();
		int sent = 0;
		System.Action count = () => sent++;
		// Counts mango_collected messages so they can be compared with coins picked up.
		Messenger.Register("mango_collected", count);
		List<Coin> touched = new List<Coin>();
		CoinManager.instance.onPlayerCollectCoin += touched.Add;
		// The first coin comes within 10 frames, so the player starts in the coins' lane.
		StepUntil(() => m_data.mango > 0, 10);

		// Out of the coins' lane for longer than the combo time: the sounds start over.
		Press(KeyCode.D, 25);
		// With multiplier 2, three coins pay 6 mangoes, so the wait ends after exactly three
		// pickups.
		m_data.mangoMultiplier = 2;
		int mango = m_data.mango;
		sent = 0;
		string log = Log(() => { Press(KeyCode.A); StepUntil(() => m_data.mango == mango + 6, 40); });
		Messenger.Unregister("mango_collected", count);
		Assert.Equal(3, sent);
		// One sound per coin, rising 1, 2, 3 in a fresh combo.
		Assert.Equal(new[] { "PC_MANGO_1", "PC_MANGO_2", "PC_MANGO_3" }, Regex.Matches(log, "PC_MANGO_.").Select(_m => _m.Value));
		Assert.Equal(m_data.mango.ToString(), Label<MangoCounter>());
		Queue<Coin> pool = (Queue<Coin>)Scenes.Get(CoinManager.instance, "m_coinPool");
		// The coin pool holds no duplicates, and every touched coin is hidden and back in it.
		Assert.Equal(pool.Count, pool.Distinct().Count());
		Assert.All(touched, c => Assert.True(c.isHidden && pool.Contains(c)));

		int currency = PlayerPersistantData.instance.currency;
		mango = m_data.mango;
		// Setting OVER directly banks the run's mangoes into currency and loads the character info
		// scene.
		m_data.gameState = GamePlayAttribute.GameState.OVER;
		Engine.Step();
		Assert.Equal(currency + mango, PlayerPersistantData.instance.currency);
		Assert.Equal(Scenes.CHARACTER_INFO, Application.loadedLevelName);
		NoEngineErrors();
	}

	void PutAhead(Obstacle _obstacle)
	{
		// Puts the obstacle on the ground 1.5 units ahead in the player's lane, then waits up to
		// 15 frames for its collision result to leave NONE.
		_obstacle.transform.position = new Vector3(Pos.x, 0f, Pos.z + 1.5f);
		StepUntil(() => Obstacle.CollisionResult.NONE != _obstacle.collisionResult, 15);
	}

	[Fact]
	public void HitsCostALifeAndKnockBackAndTheLastGoesToRetry()
	{
		Run();
		Obstacle[] blocks = GameObject.Find("_Obstacle").GetComponentsInChildren<Obstacle>().Where(o => Obstacle.ObjectSize.LARGE == o.size).ToArray();
		// With two lives, the first hit leaves 1 and the second 0, then RETRY.
		m_data.life = 2;
		string log = Log(() => PutAhead(blocks[0]));
		Assert.Equal(Obstacle.CollisionResult.PLAYER_HIT, blocks[0].collisionResult);
		Assert.Equal(1, m_data.life);
		Assert.Equal(State.KNOCKBACK, m_player.state);
		Assert.Contains("[Sound] sfx PC_HIT", log);
		// A hit without a smash plays only the hit sound.
		Assert.DoesNotContain("ENV_SMASH", log);
		float z = Pos.z;
		Engine.Step();
		// The next frame moves the player backward: the knockback.
		Assert.True(Pos.z < z);
		// Back to RUN before the second block, so the second hit counts the same way.
		StepUntil(() => State.RUN == m_player.state, 30);

		PutAhead(blocks[1]);
		Assert.Equal(0, m_data.life);
		// RETRY comes one frame after life reaches 0.
		Engine.Step();
		Assert.Equal(GamePlayAttribute.GameState.RETRY, m_data.gameState);
		NoEngineErrors();
	}

	[Fact]
	public void SpeedUpFollowsTheDistanceDuringPlayUpToTheCap()
	{
		Run();
		PlayerScore score = PlayerScore.instance;
		score.distance = 3000f;
		Engine.Step();
		// At distance 3000 the expected scale is 1 + 3000 × 0.01 / 300 = 1.1, to 4 decimals.
		Assert.Equal(1f + score.distance * 0.01f / 300f, m_data.timeScale, 4);
		score.distance = 30000f;
		Engine.Step();
		// At 30000 the same formula would give 2, so 1.25 is the cap.
		Assert.Equal(1.25f, m_data.timeScale);
		float z = Pos.z;
		Engine.Step();
		// One frame moves speed × 1.25 / 30: a 1/30 s frame scaled by timeScale.
		Assert.Equal(m_data.speed * 1.25f / 30f, Pos.z - z, 3);
		NoEngineErrors();
	}

	[Fact]
	public void ObstaclePoolsReuseStashedOnesAndPurgeHiddenOnesPastTheMaximum()
	{
		Run();
		ObstacleManager manager = ObstacleManager.instance;
		Transform root = GameObject.Find("_Obstacle").transform;
		ObjectConfiguration[] configs = (ObjectConfiguration[])Scenes.Get(LevelManager.instance, "m_configurations");
		Obstacle[] all = root.GetComponentsInChildren<Obstacle>(true);
		Obstacle[] blocks = all.Where(o => Obstacle.ObjectSize.LARGE == o.size).ToArray();
		Obstacle[] hurdles = all.Where(o => Obstacle.ObjectSize.LARGE != o.size).ToArray();
		// LevelManager is off, so only the calls below place obstacles.
		LevelManager.instance.enabled = false;
		Transform stretch = new GameObject("Stretch").transform;
		stretch.position = new Vector3(0f, 0f, 300f);
		MovingObject mover = Object.FindObjectOfType<MovingObject>();
		// Clear stashes everything. m_maxInstance is set to the current count, so every new
		// obstacle must purge a hidden one.
		manager.Clear();
		Scenes.Set(manager, "m_maxInstance", all.Length);

		// SideBlocks twice: the two stashed blocks, then two new ones that purge two hidden hurdles.
		manager.AddObjectConfiguration(configs[1], stretch, null);
		manager.AddObjectConfiguration(configs[1], stretch, null);
		Engine.Step();
		// Clear destroyed the moving parent too.
		Assert.True(null == mover);
		Assert.All(blocks, b => Assert.True(b.gameObject.activeSelf && b.transform.position.z > 300f));
		// The total stays at the maximum: two new blocks, two hurdles purged.
		Assert.Equal(all.Length, root.GetComponentsInChildren<Obstacle>(true).Length);
		Assert.Equal(2, hurdles.Count(h => null == h));

		// A purged hurdle is out of its pool: one of those left is reused.
		manager.AddObjectConfiguration(configs[2], stretch, null);
		// Exactly one of the remaining hurdles is placed and shown by the third layout.
		Assert.Single(hurdles, h => null != h && h.gameObject.activeSelf && !h.isHidden);
		Assert.Equal(all.Length, root.GetComponentsInChildren<Obstacle>(true).Length);
		NoEngineErrors();
	}

	[Fact]
	public void CoinsFurtherThan80AheadWaitInTheQueue()
	{
		Run();
		Coin[] coins = GameObject.Find("_Coin").GetComponentsInChildren<Coin>(true);
		// The farthest shown coin above ground; queued coins sit below y -100.
		System.Func<float> farthest = () => coins.Where(c => !c.isHidden && c.transform.position.y > 0f).Max(c => c.transform.position.z);
		float far = farthest();
		// At start the farthest coin is 70 to 80 ahead, and some coins are still queued.
		Assert.InRange(far, Pos.z + 70f, Pos.z + 80f);
		Assert.Contains(coins, c => c.transform.position.y < -100f);
		m_data.speed = 30f;
		// As the player advances the queue releases coins, but none lands more than 80 ahead.
		StepUntil(() => farthest() > far, 40);
		Assert.InRange(farthest(), far, Pos.z + 80f);
		NoEngineErrors();
	}
}
