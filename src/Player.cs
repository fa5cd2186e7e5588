/*
 * Moves the runner every frame from a few fields. Update advances z at the game speed, or pushes
 * back during knockback, eases x toward the target lane, and applies gravity on y unless flying,
 * snapping to the ground height. OnInput, which Start installs on every input handler, only sets
 * the lane, vertical speed and slide for Update to apply. It refuses input while paused, disabled,
 * knocked back or dead. All tuning is read from GamePlayAttribute.instance at each use.
 */
using UnityEngine;

/// <summary>
/// Runs forward along z and takes the directions of its input handlers: strafes between lanes,
/// jumps, slides or lands fast; flies while an item says so and is knocked back by a hit.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class Player : GameCharacter, IKickable {
	[SerializeField]
	private Transform m_cameraRoot;
	[SerializeField]
	private float m_groundHeight = 0f;
	[SerializeField]
	private float m_slideTime = 0.7f;
	[SerializeField]
	private float m_knockbackTime = 0.5f;
	[SerializeField]
	private string m_kickAnimation = "kick";

	/// <summary>
	/// These hold the original box, saved in Awake before any Slide, so Slide(false) can always
	/// restore it.
	/// </summary>
	private BoxCollider m_collider;
	private Vector3 m_colliderCenter;
	private Vector3 m_colliderSize;

	private int m_lane = (int)Lane.Index.CENTER;
	/// <summary>
	/// This is the lane left by the last strafe; Graze sends the player back there.
	/// </summary>
	private int m_prevLane = (int)Lane.Index.CENTER;
	private float m_strafeSpeed;
	private float m_verticalSpeed;
	private float m_slideTimer;
	private float m_knockbackTimer;
	private bool m_doubleJumped;
	private bool m_isFlying;

	public Transform cameraRoot {
		get {
			return m_cameraRoot;
		}
	}

	public bool isInvincible { get; set; }

	/// <summary>
	/// Flying lifts the player to ascendHeight above the ground; ending it lets gravity bring it down.
	/// </summary>
	public bool isFlying {
		get {
			return m_isFlying;
		}
		set {
			m_isFlying = value;
			// Zeroing the vertical speed stops a jump from carrying into flight. When flight ends,
			// the JUMP state lets Update's gravity bring the player down and land into RUN.
			m_verticalSpeed = 0f;
			Slide(false);
			if (CharacterData.State.DEAD != state) {
				state = value ? CharacterData.State.FLY : CharacterData.State.JUMP;
			}
		}
	}

	private bool grounded {
		get {
			// Both conditions are needed: on the frame a jump starts, the player is still at
			// ground height but rising, so it counts as airborne.
			return m_verticalSpeed <= 0f && cachedTransform.position.y <= m_groundHeight;
		}
	}

	private void Awake() {
		m_collider = GetComponent<BoxCollider>();
		m_colliderCenter = m_collider.center;
		m_colliderSize = m_collider.size;
	}

	/// <summary>
	/// Runs after the input handlers' own Start, which leaves the keyboard one disabled.
	/// </summary>
	private void Start() {
		bool mobile = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		foreach (InputHandler handler in GetComponents<InputHandler>()) {
			handler.inputReceiverCallback = OnInput;
			if (handler is KeyboardInputHandler) {
				handler.enabled = !mobile;
			}
		}
	}

	public void Reset(Vector3 _position) {
		cachedTransform.position = _position;
		m_lane = m_prevLane = (int)Lane.GetLane(Lane.GetClosestLane(_position.x, 0));
		m_strafeSpeed = GamePlayAttribute.instance.strafeSpeed;
		m_verticalSpeed = 0f;
		m_knockbackTimer = 0f;
		m_doubleJumped = false;
		Slide(false);
		// m_isFlying survives Reset, so a player reset mid-flight resumes in FLY.
		state = m_isFlying ? CharacterData.State.FLY : CharacterData.State.RUN;
	}

	public void Kick() {
		if (null != animation) {
			animation.Play(m_kickAnimation);
		}
	}

	/// <summary>
	/// Called by an obstacle after it took a life: at no life left the player is DEAD.
	/// </summary>
	public void Knockback() {
		Slide(false);
		m_knockbackTimer = m_knockbackTime;
		state = GamePlayAttribute.instance.life > 0 ? CharacterData.State.KNOCKBACK : CharacterData.State.DEAD;
	}

	/// <summary>
	/// Called by an obstacle hit from the side: back to the lane the player came from.
	/// </summary>
	public void Graze() {
		m_lane = m_prevLane;
		m_strafeSpeed = GamePlayAttribute.instance.bounceSpeed;
	}

	private void Slide(bool _slide) {
		m_slideTimer = _slide ? m_slideTime : 0f;
		// Halving the height and lowering the center by a quarter of the full height keeps the
		// bottom of the box where it was.
		m_collider.size = _slide ? new Vector3(m_colliderSize.x, m_colliderSize.y * 0.5f, m_colliderSize.z) : m_colliderSize;
		m_collider.center = _slide ? m_colliderCenter - new Vector3(0f, m_colliderSize.y * 0.25f, 0f) : m_colliderCenter;
	}

	private bool OnInput(InputHandler.InputDirection _direction) {
		if (pause || !enabled || CharacterData.State.KNOCKBACK == state || CharacterData.State.DEAD == state) {
			return false;
		}

		GamePlayAttribute gameData = GamePlayAttribute.instance;
		switch (_direction) {
		case InputHandler.InputDirection.LEFT:
		case InputHandler.InputDirection.RIGHT:
			// The target is taken from m_lane, not the current x, so a second press before
			// arriving aims two lanes over. A target off the track is refused and m_prevLane is
			// kept.
			int lane = (int)Lane.GetTargetLane((Lane.Index)m_lane, InputHandler.InputDirection.LEFT == _direction ? -1 : 1);
			if (lane < 0 || lane >= Lane.COUNT) {
				return false;
			}
			m_prevLane = m_lane;
			m_lane = lane;
			m_strafeSpeed = gameData.strafeSpeed;
			return true;
		case InputHandler.InputDirection.UP:
			bool onGround = grounded;
			// A jump is allowed on the ground, or once in the air when canDoubleJump allows it,
			// and never while flying; landing in Update clears m_doubleJumped.
			if (m_isFlying || (!onGround && (!gameData.canDoubleJump || m_doubleJumped))) {
				return false;
			}
			m_doubleJumped = !onGround;
			m_verticalSpeed = gameData.jumpSpeed;
			Slide(false);
			state = CharacterData.State.JUMP;
			return true;
		case InputHandler.InputDirection.DOWN:
			if (m_isFlying) {
				return false;
			}
			if (grounded) {
				Slide(true);
				state = CharacterData.State.SLIDE;
			} else {
				// In the air, DOWN replaces the vertical speed with a fast fall.
				m_verticalSpeed = -gameData.quickLandingSpeed;
			}
			return true;
		}
		return false;
	}

	private void Update() {
		if (pause) {
			return;
		}

		GamePlayAttribute gameData = GamePlayAttribute.instance;
		float deltaTime = Time.deltaTime;
		Vector3 pos = cachedTransform.position;

		if (m_knockbackTimer > 0f) {
			m_knockbackTimer -= deltaTime;
			// During knockback the player is pushed back instead of running. When the timer ends,
			// KNOCKBACK becomes JUMP, so the next landing check returns the player to RUN.
			pos.z -= gameData.knockbackSpeed * deltaTime;
			if (m_knockbackTimer <= 0f && CharacterData.State.KNOCKBACK == state) {
				state = CharacterData.State.JUMP;
			}
		} else if (CharacterData.State.DEAD != state) {
			pos.z += gameData.speed * gameData.timeScale * deltaTime;
		}

		// m_strafeSpeed caps the change per second: at 10 with a 0.02-second frame, x moves at
		// most 0.2 toward the lane's position.
		pos.x = Mathf.MoveTowards(pos.x, Lane.POSITIONS[m_lane], m_strafeSpeed * deltaTime);

		if (m_isFlying) {
			pos.y = Mathf.MoveTowards(pos.y, m_groundHeight + gameData.ascendHeight, gameData.ascendingSpeed * deltaTime);
		} else {
			m_verticalSpeed -= gameData.gravity * deltaTime;
			pos.y += m_verticalSpeed * deltaTime;
			if (pos.y <= m_groundHeight) {
				pos.y = m_groundHeight;
				m_verticalSpeed = 0f;
				m_doubleJumped = false;
				if (CharacterData.State.JUMP == state) {
					state = CharacterData.State.RUN;
				}
			}
		}

		if (m_slideTimer > 0f) {
			m_slideTimer -= deltaTime;
			if (m_slideTimer <= 0f) {
				Slide(false);
				state = CharacterData.State.RUN;
			}
		}

		cachedTransform.position = pos;
	}
}
