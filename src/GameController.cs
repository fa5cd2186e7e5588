/*
 * Runs a gameplay scene: on wake it gets or creates the follow camera, score and saved-player-data
 * singletons, spawns the invisible walls, and finds or spawns the player and referee, leaving both
 * disabled. Start sets the shared GamePlayAttribute state to PLAY and queues UpdateStart, which
 * enables the player on one frame and the referee on the next. Every change to that state comes
 * back through OnGameStateChange, which picks the per-frame handler from m_stateHandlers. Only
 * PLAY has a handler: UpdateGameplay turns the player's forward travel into score and switches to
 * RETRY when life runs out. Retry and Resume put the run back into PLAY.
 */
using UnityEngine;
using System.Collections;
using System;
using Parse;
using ZenvaVio;

public class GameController : SingletonBehaviour<GameController> {
	static int numPlay = 0;

	public Player playerPref;
	public Referee refereerPref;

	public Vector3 posStart = Vector3.zero;
	public Vector3 refereeStart = Vector3.zero;

	[SerializeField]
	private int m_retryCost;
	[SerializeField]
	private GamePlayCamera m_gamePlayCameraPrefab;
	[SerializeField]
	private GameObject[] m_invisibleWallPrefabs;

	private GameObject[] m_invisibleWalls;

	private Player m_player;
	private Referee	m_referee;

	private CameraFollow		m_gamePlayCamera;
	private GamePlayAttribute   m_gameData;
	private PlayerScore			m_playerScore;
	private PlayerPersistantData m_playerInfo;

	private float m_playerPrevZ;
	[SerializeField]
	private float m_retryWaitTime = 10;

	private Action			m_currentStateHandler;
	private Action			m_globalLogics;

	[SerializeField]
	private Vector3			m_cameraStartPos = Vector3.zero;

	/// <summary>
	/// One handler per GameState, indexed by the enum's int value; slots never assigned, such as
	/// PAUSE and RESULT, stay null, so Update runs no state logic in those states.
	/// </summary>
	private Action[]		m_stateHandlers = new Action[(int)GamePlayAttribute.GameState.MAX];

	/// <summary>
	/// Fetches the GamePlayAttribute singleton lazily and subscribes to its state changes the first
	/// time it is found, so the handler is attached once; while the singleton is missing this
	/// returns null and tries again on the next access.
	/// </summary>
	private GamePlayAttribute gameData {
		get {
			if (null == m_gameData) {
				m_gameData = GamePlayAttribute.instance;
				
				if (null != m_gameData) {
					m_gameData.onStateChange += OnGameStateChange;
				}
			}
			return m_gameData;
		}
	}

	public int retryCost {
		get {
			return m_retryCost;
		}
		private set {
			m_retryCost = value;
		}
	}

	public float retryWaitTime {
		get {
			return m_retryWaitTime;
		}
	}

	public Player player {
		get {
			return m_player;
		}
	}

	private void Awake() {
		bool newInstance;
		// The out flag says whether the camera singleton was created here; an existing instance
		// keeps its current position.
		m_gamePlayCamera = GamePlayCamera.GetInstanceOrCreate(m_gamePlayCameraPrefab, out newInstance).cameraFollow;

		if (newInstance) {
			//only set cameraStartPos if it is a new instance.
			m_gamePlayCamera.cachedTransform.position = m_cameraStartPos;
		}

		m_playerScore = PlayerScore.GetInstanceOrCreate("PlayerScore");
		m_playerInfo = PlayerPersistantData.GetInstanceOrCreate("PlayerInfo");

		m_stateHandlers[(int)GamePlayAttribute.GameState.PLAY] = UpdateGameplay;
		m_stateHandlers[(int)GamePlayAttribute.GameState.RETRY] = null;
		m_stateHandlers[(int)GamePlayAttribute.GameState.OVER] = null;

		// One wall instance per prefab, in the same order; UpdateGameplay slides them along z with
		// the player.
		m_invisibleWalls = new GameObject[m_invisibleWallPrefabs.Length];
		for(int wallCntr = 0; wallCntr < m_invisibleWallPrefabs.Length; wallCntr++) {
			m_invisibleWalls[wallCntr] = Instantiate(m_invisibleWallPrefabs[wallCntr]) as GameObject;
		}

		InitPlayer();
	}

	public void Start() {
		// Reading gameData first subscribes OnGameStateChange, so this PLAY transition already
		// reaches it and installs UpdateGameplay as the current handler.
		gameData.gameState = GamePlayAttribute.GameState.PLAY;
		GameCharacter.pause = false;

		gameData.Reset();	

		// Restarts the two-step start sequence, which removes itself from m_globalLogics after its
		// second step.
		m_startPhase = 0;
		m_globalLogics += UpdateStart;
	}

	private void InitPlayer () {
		// A player already in the scene wins over the prefab; if neither exists, m_player stays
		// null and the later null checks skip it.
		Player l_Player = GameObject.FindObjectOfType<Player>();

		if(null != l_Player) {
			m_player = l_Player;
			Debug.Log("There was already a player object in the scene.");
		} else if(null != playerPref) {
			m_player = Instantiate(playerPref) as Player;
			Debug.Log("Player object instantiated");
		}

		if(null != m_player) {
			m_player.cachedTransform.position = posStart;
			m_player.enabled = false;
			m_player.name = "Player" + numPlay;
			m_player.onStateChange += OnPlayerStateChanged;
		}

		Referee	l_Referee = GameObject.FindObjectOfType<Referee>();
		if(null != l_Referee) {
			m_referee = l_Referee;
			Debug.Log("There was already a referee object in the scene.");
		} else if(null != refereerPref) {
			m_referee = Instantiate(refereerPref) as Referee;
			Debug.Log("Referee object instantiated");
		}
		
		if(null != m_referee) {
			m_referee.cachedTransform.position = refereeStart;
			// The referee is handed the player here, so the player has to be resolved before this
			// point.
			m_referee.player = m_player;
			m_referee.enabled = false;
		}
	}

	/// <summary>
	/// Only death is passed on to the game state machine, as RETRY; all other character state
	/// changes are ignored.
	/// </summary>
	private void OnPlayerStateChanged(CharacterData.State _prev, CharacterData.State _next) {
		if (_next == CharacterData.State.DEAD) {
			gameData.gameState = GamePlayAttribute.GameState.RETRY;
		}
	}

	private void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next) {
		// Leaving PAUSE undoes what entering PAUSE did: the global pause flag is cleared and both
		// characters are enabled again.
		switch(_prev) {
		case GamePlayAttribute.GameState.PAUSE:
			GameCharacter.pause = false;
			if (null != m_player) {
				m_player.enabled = true;
			}
			if (null != m_referee) {
				m_referee.enabled = true;
			}
			break;
		}

		switch(_next) {
		case GamePlayAttribute.GameState.RETRY:
			break;
		case GamePlayAttribute.GameState.PLAY:
			// Dismiss interstitials when Chartboost failes to load, at Game start.
			if (null != ChartboostManager.instance) {
				ChartboostManager.instance.DoNotShowInterstitial();
			}
			
		 	if (null != m_player) {
				m_player.gameObject.SetActive(true);
		 	}
		 	if (null != m_referee) {
				m_referee.gameObject.SetActive(true);
			}
			if (null != m_gamePlayCamera) {
				m_gamePlayCamera.gameObject.SetActive(true);
			}
			break;
		case GamePlayAttribute.GameState.PAUSE:
			GameCharacter.pause = true;
			if (null != m_player) {
				m_player.enabled = false;
			}
			if (null != m_referee) {
				m_referee.enabled = false;
			}
			break;
		// OVER adds this run's mangoes to the saved currency, saves it, then loads the
		// CharacterInfo scene.
		case GamePlayAttribute.GameState.OVER:
			GC.Collect();

			Debug.Log(PlayerScore.instance);
			m_playerInfo.currency += gameData.mango;
			m_playerInfo.Save();

			Application.LoadLevel("CharacterInfo");
			break;
		}

		// NONE is -1 and MAX equals the array length, so both would index out of range; every
		// other state swaps in its table entry, which may be null.
		if (_next != GamePlayAttribute.GameState.NONE && _next != GamePlayAttribute.GameState.MAX) {
			m_currentStateHandler = m_stateHandlers[(int)_next];
		}
	}

	/// <summary>
	/// Takes retryCost from the saved currency and doubles the cost for the next retry. For
	/// example, a cost of 100 against 250 currency leaves 150 and a new cost of 200, so a second
	/// retry fails. When the currency is short, it returns false and changes nothing.
	/// </summary>
	public bool Retry() {
		bool success = (retryCost <= m_playerInfo.currency);
		if (success) {
			m_playerInfo.currency -= retryCost;
			retryCost += retryCost;
			Resume();
		}
		return success;
	}

	/// <summary>
	/// Restarts the run where the player stopped: both characters reset in place, life refills, the
	/// camera snaps back to the player, nearby obstacles and coins are cleared, and a short
	/// invincibility runs before the state returns to PLAY.
	/// </summary>
	public void Resume() {
		m_player.Reset(m_player.cachedTransform.position);
		m_referee.Reset(m_referee.cachedTransform.position);

		gameData.life = gameData.starterLife;

		if (null != m_gamePlayCamera) {
			m_gamePlayCamera.target = m_player.cameraRoot;
			m_gamePlayCamera.cachedTransform.position = m_player.cameraRoot.position;
		}
		ClearObstacles();

		StartCoroutine(MakePlayerInvincibleOnResume());

		gameData.gameState = GamePlayAttribute.GameState.PLAY;
	}

	/// <summary>
	/// Covers the first half second after a resume.
	/// </summary>
	private IEnumerator MakePlayerInvincibleOnResume() {
		m_player.isInvincible = true;
		yield return new WaitForSeconds(0.5f);
		m_player.isInvincible = false;
	}

	private void ClearObstacles() {
		// The obstacle manager's Clear gets the player's z plus the safe distance, and the coin
		// manager's gets 10 more; for example, player z 100 with safe distance 20 passes 120 and
		// 130.
		float clearLength = player.cachedTransform.position.z + SingletonBehaviour<GamePlayAttribute>.instance.playerSafeDistance;
		if(null != SingletonBehaviour<ObstacleManager>.instance) {
			SingletonBehaviour<ObstacleManager>.instance.Clear(clearLength);
		}

		if(null != SingletonBehaviour<CoinManager>.instance) {
			SingletonBehaviour<CoinManager>.instance.Clear(clearLength + 10);
		}
	}

	private void Update() {
		// The start sequence runs before the state handler each frame.
		if (null != m_globalLogics) {
			m_globalLogics();
		}

		if (null != m_currentStateHandler) {
			m_currentStateHandler();
		}
	}

	private void UpdateGameplay() {
		float l_PlayerZ = m_player.cachedTransform.position.z;

		//player did run.
		if (l_PlayerZ > 0) {
			// Score grows by the z gained since last frame times the multiplier; for example, prev
			// 10, now 10.5 and multiplier 1 give a step of 0.5. GamePlayAttribute uses
			// stepDistance for its stuck check.
			gameData.stepDistance = (l_PlayerZ - m_playerPrevZ) * gameData.distanceMultiplier;
			m_playerScore.distance += gameData.stepDistance;

			// Walls keep their x and y and only follow the player's z.
			for(int wallCntr = 0; wallCntr < m_invisibleWalls.Length; wallCntr++) {
				Vector3 wallPos = m_invisibleWalls[wallCntr].transform.position;
				wallPos.z = l_PlayerZ;
				m_invisibleWalls[wallCntr].transform.position = wallPos;
			}
			
			m_playerPrevZ = l_PlayerZ;
		} else {
			// At or behind z 0 the run counts as not started, so step and distance stay at zero.
			m_playerPrevZ = 0;
			gameData.stepDistance = 0;
			m_playerScore.distance = 0;
		}

		if(gameData.life <= 0) {
			gameData.gameState = GamePlayAttribute.GameState.RETRY;
		}
	}

	private int m_startPhase;
	/// <summary>
	/// Frame 0 resets and enables the player and points the camera at it. Frame 1 does the same for
	/// the referee and then unsubscribes, so the phase counter stops there.
	/// </summary>
	private void UpdateStart() {
		switch(m_startPhase) {
		case 0:
			if (null != m_player) {
				m_player.Reset(posStart);
				m_player.enabled = true;
			}

			if (null != m_gamePlayCamera) {
				m_gamePlayCamera.target = m_player.cameraRoot;
			}
			break;
		case 1:
			if (null != m_referee) {
				m_referee.Reset(refereeStart);
				m_referee.enabled = true;
			}

			m_globalLogics -= UpdateStart;
			break;
		}
		
		++m_startPhase;
	}
}
