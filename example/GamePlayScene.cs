/*
 * Builds the gameplay scene in code. BuildGamePlay creates the scene objects in wake order. The
 * helpers make the prefabs those objects are given, and each returns its configured component so
 * the calls can nest as field values. A coin row travels as a four-number array from Row through
 * Config into Coins. The HUD hangs under one UI root, and popups that open other popups are made
 * as their inactive children.
 */
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The run: game data, GamePlayInit with the four managers, the HUD and popups, GameController
	/// with the player, referee, camera and walls, the scoring systems and sounds. Objects wake and
	/// start in the order they are made: the managers exist when the HUD wakes, and the HUD has
	/// started (hiding its popups) before GameController.Start sets PLAY.
	/// </summary>
	static void BuildGamePlay()
	{
		// This object is made first, so the game data exists before any later object wakes or
		// starts and reads GamePlayAttribute.instance.
		GameObject data = new GameObject("GamePlayAttribute");
		data.AddComponent<GamePlayAttribute>();
		data.AddComponent<ItemAttribute>();

		Add<GamePlayInit>("GamePlayInit", null,
			"m_coinManagerPrefab", Prefab<CoinManager>("CoinManager", "m_coinPrefab", CoinPrefab()),
			"m_itemManagerPrefab", ItemManagerPrefab(),
			"m_levelManagerPrefab", LevelManagerPrefab(),
			"m_obstacleManagerPrefab", Prefab<ObstacleManager>("ObstacleManager"));
		BuildHud();

		GameObject game = new GameObject("GameController");
		// m_cameraStartPos (0, 3, -5) equals the CameraRoot offset PlayerPrefab gives the player,
		// and the referee starts 3 units behind the origin on z.
		Add<GameController>(game, "playerPref", PlayerPrefab(), "refereerPref", Prefab<Referee>("Referee"),
			"refereeStart", new Vector3(0f, 0f, -3f), "m_retryCost", 10,
			"m_gamePlayCameraPrefab", CameraPrefab(), "m_cameraStartPos", new Vector3(0f, 3f, -5f),
			"m_invisibleWallPrefabs", new GameObject[] { Wall(-1), Wall(1) });
		game.AddComponent<ScoringSystem>();
		game.AddComponent<LevellingSystem>();
		Add<KickOffBonusManager>(game, "m_ballPrefab", BallPrefab());
		game.AddComponent<GamePlaySpeedUp>();
		game.AddComponent<GamePlayMusic>();
		game.AddComponent<UpdateAchievementProgress>();
		Add<CoinSfxPlayer>(game, "m_sfxList", new string[] { "PC_MANGO_1", "PC_MANGO_2", "PC_MANGO_3" });
		game.AddComponent<ItemSfxPlayer>();
		game.AddComponent<ObstacleSfxPlayer>();
	}

#region Track
	static Player PlayerPrefab()
	{
		Player player = Prefab<Player>("Player");
		GameObject go = player.gameObject;
		go.layer = Global.playerLayer;
		go.tag = Global.PLAYER_TAG;
		// The box is 2 tall with its center at y 1, so it spans y 0 to 2 from the player's feet.
		// Player.Slide halves it to 1 tall and lowers the center by a quarter of 2, to y 0.5, so
		// the slide box spans y 0 to 1.
		Add<BoxCollider>(go, "center", new Vector3(0f, 1f, 0f), "size", new Vector3(1f, 2f, 0.6f));
		// All three handlers are added on every platform; Player.Start hooks each one to its
		// OnInput and turns the keyboard one off on Android and iPhone.
		go.AddComponent<KeyboardInputHandler>();
		go.AddComponent<MouseInputHandler>();
		go.AddComponent<TouchInputHandler>();
		Transform root = Node("CameraRoot", go.transform).transform;
		root.localPosition = new Vector3(0f, 3f, -5f);
		return Set(player, "m_cameraRoot", root);
	}

	static GamePlayCamera CameraPrefab()
	{
		GamePlayCamera camera = Prefab<GamePlayCamera>("GamePlayCamera");
		camera.gameObject.AddComponent<Camera>();
		return camera;
	}

	static GameObject Wall(int _side)
	{
		// The sign of _side picks the name (negative is left) and mirrors the x position, one lane
		// width past the last entry of Lane.POSITIONS: if that entry were 2 and the width 1.5, the
		// walls would stand at x -3.5 and 3.5.
		GameObject go = Prefab<BoxCollider>(_side < 0 ? "WallLeft" : "WallRight", "size", new Vector3(1f, 4f, 4f)).gameObject;
		go.layer = Global.wallLayer;
		go.transform.position = new Vector3(_side * (Lane.POSITIONS[Lane.COUNT - 1] + Lane.WIDTH), 0f, 0f);
		return go;
	}

	static T Trigger<T>(string _name, Vector3 _size) where T : LevelObject
	{
		T obj = Prefab<T>(_name);
		// The trigger box is lifted by half its height so its bottom rests at the object's origin:
		// a size y of 1.5 gives a center y of 0.75.
		Add<BoxCollider>(obj.gameObject, "isTrigger", true, "center", new Vector3(0f, _size.y * 0.5f, 0f), "size", _size);
		return obj;
	}

	static Coin CoinPrefab()
	{
		Coin coin = Prefab<Coin>("Coin");
		// Homing is fetched rather than added, so the Coin object must already carry it; the
		// prefab starts with it disabled.
		coin.GetComponent<Homing>().enabled = false;
		coin.gameObject.AddComponent<ObjectRotation>();
		Add<SphereCollider>(coin.gameObject, "isTrigger", true, "radius", 0.4f);
		return coin;
	}

	static KickOffBall BallPrefab()
	{
		KickOffBall ball = Prefab<KickOffBall>("KickOffBall", "m_kickSfx", SoundFx.KICK);
		ball.gameObject.AddComponent<Rigidbody>();
		ball.GetComponent<SphereCollider>().isTrigger = true;
		// The friend's picture is shown on the ball.
		return Set(ball, "m_fbPicture", Add<Renderer>("Picture", ball.transform));
	}

	static ItemManager ItemManagerPrefab()
	{
		ItemManager manager = Prefab<ItemManager>("ItemManager");
		GameObject go = manager.gameObject;
		go.AddComponent<GliderItemBehaviour>();
		go.AddComponent<MagnetItemBehaviour>();
		go.AddComponent<ShoesItemBehaviour>();
		go.AddComponent<SocksItemBehaviour>();
		go.AddComponent<VestItemBehaviour>();
		// There is one prefab per ItemData.ItemType value below __MAX__, stored at the type's
		// number and named after it, so m_itemPrefabs[(int)type] is that type's prefab.
		Item[] items = new Item[(int)ItemData.ItemType.__MAX__];
		for (int i = 0; i < items.Length; i++)
		{
			items[i] = Trigger<Item>(((ItemData.ItemType)i).ToString(), new Vector3(1f, 1f, 1f));
			items[i].gameObject.tag = Global.ITEM_TAG;
		}
		return Set(manager, "m_itemPrefabs", items);
	}

	/// <summary>
	/// Stretches of track: coins along the middle lane first, then three layouts at random.
	/// Coin rows are 2 units apart; CoinHeight locations: 0 ground, 1 a jump arc, 2 flying.
	/// </summary>
	static LevelManager LevelManagerPrefab()
	{
		CoinHeight heights = ScriptableObject.CreateInstance<CoinHeight>();
		heights.SetLocationNum(3);
		heights.SetLocationHeight(0, "Ground", 1f);
		heights.SetLocationHeight(1, "Jump", new float[] { 1.5f, 2.5f, 3f, 2.5f, 1.5f });
		heights.SetLocationHeight(2, "Fly", 6f);

		Obstacle block = Trigger<Obstacle>("Block", new Vector3(1.6f, 1.5f, 1f));
		Set(block, "m_size", Obstacle.ObjectSize.LARGE);
		Obstacle hurdle = Trigger<Obstacle>("Hurdle", new Vector3(1.6f, 0.6f, 0.5f));
		foreach (Obstacle o in new Obstacle[] { block, hurdle })
		{
			o.gameObject.layer = Global.obstacleLayer;
			o.gameObject.tag = Global.OBSTACLE_TAG;
		}

		// The first stretch also has a hurdle coming down the outer right lane on a moving parent,
		// with coins riding behind it.
		ObjectConfiguration start = Config("Start", heights, 40f, Row(2, 5, 10, 0), Place(hurdle, 4, 0f));
		// The hurdle's moving parent index is 0, and Mover is the stretch's only MovingObject.
		// Mover starts 30 units in, moves at -2 on z each second and carries three ground coins at
		// rows 16 to 18.
		start.m_obstacles[0].m_movingParentIndex = 0;
		Transform mover = Add<MovingObject>("Mover", start.transform, "m_velocity", new Vector3(0f, 0f, -2f)).transform;
		mover.localPosition = new Vector3(0f, 0f, 30f);
		Coins(start, mover, Row(4, 16, 3, 0));
		// With rows 2 apart, the Hurdle stretch's five jump coins fill rows 6 to 10, z 12 to 20.
		// The third coin, at the arc's peak of 3, is therefore over the hurdle at z 16. The eight
		// coins of CoinsAndBlock end at z 14, before its block at 24.
		ObjectConfiguration[] configs = {
			Config("CoinsAndBlock", heights, 30f, Row(2, 0, 8, 0), Place(block, 2, 24f)),
			Config("SideBlocks", heights, 30f, Row(2, 2, 10, 0), Place(block, 1, 12f), Place(block, 3, 12f)),
			Config("Hurdle", heights, 30f, Row(2, 6, 5, 1), Place(hurdle, 2, 16f)),
		};
		ObjectConfiguration fly = Config("FlyingCoins", heights, 30f, Row(2, 0, 15, 2));
		return Prefab<LevelManager>("LevelManager", "m_firstConfiguration", start, "m_configurations", configs,
			"m_flyingCoinConfigurations", new ObjectConfiguration[] { fly });
	}

	/// <summary>
	/// Coins in _lane from _row on, _count of them, at a CoinHeight location (a jump walks its arc).
	/// </summary>
	static int[] Row(int _lane, int _row, int _count, int _loc)
	{
		// Coins reads the array by position, so the order must stay lane, first row, count,
		// location.
		return new int[] { _lane, _row, _count, _loc };
	}

	static ObjectConfiguration.ObjectPlacement Place(LevelObject _prefab, int _lane, float _z)
	{
		ObjectConfiguration.ObjectPlacement p = new ObjectConfiguration.ObjectPlacement();
		p.m_prefab = _prefab;
		// _lane indexes Lane.POSITIONS directly, so a lane outside that array throws
		// IndexOutOfRangeException while the scene is built.
		p.m_position = new Vector3(Lane.POSITIONS[_lane], 0f, _z);
		return p;
	}

	static ObjectConfiguration Config(string _name, CoinHeight _heights, float _length, int[] _coins, params ObjectConfiguration.ObjectPlacement[] _obstacles)
	{
		ObjectConfiguration config = Prefab<ObjectConfiguration>(_name, "m_obstacles", _obstacles, "m_coinHeight", _heights);
		Transform t = config.transform;
		Add<Floor>(config.gameObject, "m_errorOffset", 0f);
		GameObject patch = Node("Floor", t);
		// The patch is 10 wide, 0.1 thick and _length long, with its top at y 0 and its near end
		// at the stretch's origin: for a 30-unit stretch the center is at z 15. Its collider is
		// added disabled.
		Add<BoxCollider>(patch, "center", new Vector3(0f, -0.05f, _length * 0.5f), "size", new Vector3(10f, 0.1f, _length)).enabled = false;
		patch.AddComponent<FloorPatch>();
		Coins(config, t, _coins);
		return config;
	}

	/// <summary>
	/// The coins of a Row, under _parent: the stretch, or a moving parent they ride on.
	/// </summary>
	static void Coins(ObjectConfiguration _config, Transform _parent, int[] _coins)
	{
		for (int i = 0; i < _coins[2]; i++)
		{
			// Coin i sits at row _coins[1] + i with jump index i, so Row(2, 6, 5, 1) makes rows 6
			// to 10 with indices 0 to 4, one per arc height.
			Add<CoinIndex>("Coin" + i, _parent, "m_config", _config, "m_lane", _coins[0], "m_row", _coins[1] + i, "m_jumpLoc", _coins[3], "m_jumpIndex", i);
		}
	}
#endregion

#region HUD and popups
	static void BuildHud()
	{
		// Far from the track, so the popups' blocking colliders touch nothing.
		Transform ui = new GameObject("UI Root").transform;
		ui.position = new Vector3(0f, -10000f, 0f);

		GameObject go = Node("DistanceCounter", ui);
		Add<DistanceCounter>(go, "m_label", Add<UILabel>(go));
		Add<TweenColor>(go, "to", new Color(1f, 0.8f, 0f, 1f));
		go = Node("MangoCounter", ui);
		Add<MangoCounter>(go, "m_label", Add<UILabel>(go));

		go = Node("PauseButton", ui);
		// The pause popup prefab is built before PauseButton so it can be handed over at creation.
		// The button is then wired to OnButtonClick on that same PauseButton.
		PauseButton pause = Add<PauseButton>(go, "m_popupPrefab", PausePopupPrefab());
		Set(pause, "m_button", Button(go, pause, "OnButtonClick"));

		go = Node("ReplayCountDown", ui);
		ReplayCountDown replay = Add<ReplayCountDown>(go, "m_realTime", true, "m_counter", Label("Counter", go.transform));
		go = Node("ScreenFader", ui);
		Add<ScreenFader>(go, "m_widget", Add<UIWidget>(go));

		// The child popup starts inactive: the parent's Awake wakes it for a moment to anchor it.
		ContinuePopup retry = Popup<ContinuePopup>("ContinuePopup", ui, "Continue", null, "GiveUp");
		Transform t = retry.transform;
		Popup notEnough = Popup<Popup>("NotEnoughMango", t, null, null, "OK");
		notEnough.gameObject.SetActive(false);
		Set(retry, "m_buttonLabel", Label("Cost", t), "m_messages", Localize("Message", t, "LBL_CONTINUE_MESSAGE"),
			"m_progressBar", Add<UIProgressBar>("WaitBar", t), "m_replayCountDown", replay, "m_notEnoughMangoPopup", notEnough);

		go = Node("PowerMeter", ui);
		GameObject count = Node("CountDown", go.transform);
		Add<PowerMeter>(go, "m_meter", Add<UISprite>("Meter", go.transform), "m_icon", Add<UISprite>("Icon", go.transform),
			"m_countDown", Add<CountDownUI>(count, "m_counter", Label("Counter", count.transform)));

		// The bonus slides in, and out when its time is up.
		go = Node("ScoreBonusUI", ui);
		// The tween moves the bonus to y -100 over 0.3 seconds and starts disabled; ScoreBonusUI
		// keeps it, and each finish calls OnTweenEnd.
		TweenPosition slide = Add<TweenPosition>(go, "to", new Vector3(0f, -100f, 0f), "duration", 0.3f);
		slide.enabled = false;
		ScoreBonusUI bonus = Add<ScoreBonusUI>(go, "m_bonusText", Label("BonusText", go.transform), "m_tweenAnimation", slide);
		slide.onFinished.Add(new EventDelegate(bonus, "OnTweenEnd"));

		go = Node("NotificationMessage", ui);
		Add<NotificationMessage>(go, "m_messages", Label("Message", go.transform), "m_localizationPrefab", LocalizationPrefab(),
			"m_displayAnimation", Clip(go, "Display"), "m_hideAnimation", Clip(go, "Hide"));

		go = Node("FriendAvatar", ui);
		t = go.transform;
		Add<FriendAvatar>(go, "m_defaultAvatar", Add<UISprite>("DefaultAvatar", t), "m_avatarTexture", Add<UITexture>("Avatar", t),
			"m_friendScore", Label("Score", t), "m_throphy", Add<UISprite>("Trophy", t));

		ResultPopup result = Popup<ResultPopup>("ResultPopup", null, "OK");
		t = result.transform;
		Set(result, "m_localizationPrefab", LocalizationPrefab(), "m_scoreLabel", Label("Score", t), "m_shiningPanel", Node("Shining", t),
			"m_scoreRunningSound", SoundFx.RUNNING_SCORE, "m_topScoreSound", SoundFx.TOP_SCORE);
		LevelUpPopup levelUp = Popup<LevelUpPopup>("LevelUpPopup", null, "OK");
		t = levelUp.transform;
		Set(levelUp, "m_playerLevel", Label("Level", t), "m_rewardLabel", Label("Reward", t),
			"m_bonusLabel", Localize("Bonus", t, "LBL_LEVEL_BONUS"), "m_levelUpSoundFx", SoundFx.LEVEL_UP);
		Add<EndGameUIController>("EndGameUIController", ui, "m_resultPopupPrefab", result, "m_levelUpPopupPrefab", levelUp);
	}

	/// <summary>
	/// Resume, and Home, which asks first in a child popup.
	/// </summary>
	static PausePopup PausePopupPrefab()
	{
		PausePopup popup = Popup<PausePopup>("PausePopup", null, "Resume");
		// The confirmation is a child popup with Yes and No and is deactivated at once. The
		// HomeButton on the Home node holds it and is wired to its OnPressed.
		Popup ask = Popup<Popup>("HomeConfirmation", popup.transform, "Yes", null, "No");
		ask.gameObject.SetActive(false);
		GameObject home = Node("Home", popup.transform);
		Button(home, Add<HomeButton>(home, "m_confirmationPopup", ask), "OnPressed");
		return popup;
	}

	static AnimationClip Clip(GameObject _go, string _name)
	{
		// The clip has a name and a 0.3-second length but no curves; it is added under _name to
		// the Animation that Add<Animation>(_go) returns.
		AnimationClip clip = new AnimationClip();
		clip.name = _name;
		clip.length = 0.3f;
		Add<Animation>(_go).AddClip(clip, _name);
		return clip;
	}
#endregion
}
