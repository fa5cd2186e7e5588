/*
 * Turns pointer drags into swipe directions. InterpretInput polls each pointer through the
 * abstract hooks and tracks press, move and release per pointer index. A drag becomes a direction
 * mid-drag once it is long enough, or else on release. Each press yields at most one swipe,
 * because m_gestureReady drops after the first. Distances are compared squared against thresholds
 * cached by the property setters, which Start runs once.
 */
using UnityEngine;

public abstract class PointerInputHandler : InputHandler {
	public delegate void PointerEventCallback(int _pointer, Vector2 _pos);

	public PointerEventCallback onPointerDownCallback;
	public PointerEventCallback onPointerUpCallback;
	public PointerEventCallback onPointerMoveCallback;

	/// <summary>
	/// Per-pointer state, sized by numPointer and indexed by pointer id.
	/// </summary>
	private Vector2[] m_pointerStartPositions;
	private bool[] m_pointerDown;

	private bool[] m_gestureReady;
	/// <summary>
	/// Time a pointer has been held since its press, added on each move frame.
	/// </summary>
	private float[] m_stationaryTimes;

	[SerializeField]
	private float m_swipeDistance = 20;
	[SerializeField]
	private float m_maxSwipeDistance = 50;
	[SerializeField]
	private float m_minPointerMoveDistance = 3;
	[SerializeField]
	private float m_maxStationaryTime = 0.03f;

	[SerializeField]
	private int m_numPointer = 1;

	private float m_swipeDistanceSqr;
	private float m_maxSwipeDistanceSqr;
	private float m_minPointerMoveDistanceSqr;

	public int numPointer {
		get {
			return m_numPointer;
		}
		// Reallocates and clears every per-pointer array, so changing the count drops any press in
		// progress.
		protected set {
			m_numPointer = value;

			m_pointerStartPositions = new Vector2[value];
			m_pointerDown = new bool[value];

			m_stationaryTimes = new float[value];
			m_gestureReady = new bool[value];

			for(int l_PointCntr = 0; l_PointCntr < value; l_PointCntr++) {
				m_pointerStartPositions[l_PointCntr] = Vector2.zero;
				m_stationaryTimes[l_PointCntr] = 0.0f;
				m_pointerDown[l_PointCntr] = false;
				m_gestureReady[l_PointCntr] = true;
			}
		}
	}

	public float swipeDistance {
		get {
			return m_swipeDistance;
		}
		private set {
			m_swipeDistance = value; 
			m_swipeDistanceSqr = value * value;
		}
	}

	public float maxSwipeDistance {
		get {
			return m_maxSwipeDistance;
		}
		private set {
			m_maxSwipeDistance = value;
			m_maxSwipeDistanceSqr = value * value;
		}
	}

	public float minPointerMoveDistance {
		get {
			return m_minPointerMoveDistance;
		}
		private set {
			m_minPointerMoveDistance = value;
			m_minPointerMoveDistanceSqr = value * value;
		}
	}

	/// <summary>
	/// Assigning through the setters fills the squared caches and allocates the arrays; before
	/// Start runs, the caches are zero and the arrays null.
	/// </summary>
	protected virtual void Start() {
		swipeDistance 		 = m_swipeDistance;
		maxSwipeDistance     = m_maxSwipeDistance;
		minPointerMoveDistance = m_minPointerMoveDistance;
		numPointer 		     = m_numPointer;
	}

	protected virtual void OnPointerDown(int _id, Vector2 _pos) {

		// m_pointerStartPositions holds the press-start point, so every later move measures from
		// where the press began.
		m_pointerStartPositions[_id] = _pos;

		m_pointerDown[_id] = true;
		m_stationaryTimes[_id] = 0.0f;
		m_gestureReady[_id] = true;

		if (onPointerDownCallback != null) {
			onPointerDownCallback(_id, _pos);
		}
		Debug.Log(string.Format("[{0}] Pointer Down: {1}", GetType().ToString(), _pos));
	}

	protected virtual InputDirection OnPointerMove(int _id, Vector2 _pos) {
		InputDirection	direction = InputDirection.NONE;

		if (!m_gestureReady[_id]) {
			Debug.LogWarning ("Gesture Ready flag has not been raised.");
			return direction;
		}

		m_stationaryTimes[_id] += Time.deltaTime;
		
		//Pos change since last slide
		Vector2 moveDistVec = _pos - m_pointerStartPositions[_id];
		float   moveDistSqr = moveDistVec.sqrMagnitude;

		// Move callbacks fire only once the pointer is more than the minimum distance from the
		// press point, over 3 pixels with the default.
		if (moveDistSqr > m_minPointerMoveDistanceSqr) {
			if (onPointerMoveCallback != null) {
				onPointerMoveCallback(_id, _pos);
			}
			Debug.Log(string.Format("[{0}] Pointer Move: {1}", GetType().ToString(), _pos));
		}
		
		// The swipe thresholds are in pixels, as the minimum move is, and compared squared. A long
		// swipe fires at once; a shorter one fires only after the pointer has been down for
		// m_maxStationaryTime.
		if (moveDistSqr >= m_maxSwipeDistanceSqr || 
			(m_stationaryTimes[_id] >= m_maxStationaryTime && 
			 moveDistSqr >= m_swipeDistanceSqr)) {
			// With the defaults, a 60-pixel drag (3600 ≥ 2500) fires at once, while a 30-pixel
			// drag (900 ≥ 400) fires only after 0.03 s held.
			direction = GetSwipeResult(moveDistVec);
			// Clearing the flag ignores the rest of this press until the release resets it.
			m_gestureReady[_id] = false;
		}
		
		return direction;
	}

	protected virtual InputDirection OnPointerUp(int _id, Vector2 _pos) {
		//Pos change since last slide
		Vector2 moveDistVec = _pos - m_pointerStartPositions[_id];
		InputDirection direction = InputDirection.NONE;

		// A release still yields a swipe if none fired during the drag and the total move reaches
		// the swipe distance, whatever the hold time.
		if (m_gestureReady[_id]) {
			float swipeDistSqr = moveDistVec.sqrMagnitude;
			if (swipeDistSqr >= m_swipeDistanceSqr) {
				direction = GetSwipeResult(moveDistVec);
			}			
		}

		if (onPointerUpCallback != null) {
			onPointerUpCallback(_id, _pos);
		}

		return direction;
	}

	protected override InputDirection InterpretInput() {
		InputDirection direction = InputDirection.NONE;

		// Each pointer overwrites direction, so with several pointers the last one's result is
		// returned, NONE included.
		for(int l_PointCntr = 0; l_PointCntr < m_numPointer; l_PointCntr++) {
			Vector2 dragCurrPosition = GetPointerPosition(l_PointCntr);

			if (IsPointerHeld(l_PointCntr)) {
				// The first held frame only records the press; movement is measured from the next
				// frame on.
				if (!m_pointerDown[l_PointCntr]) {
					OnPointerDown(l_PointCntr, dragCurrPosition);
				} else {
					direction = OnPointerMove(l_PointCntr, dragCurrPosition);
				}
			} else {
				if (m_pointerDown[l_PointCntr]) {
					// A release is reported only for a pointer seen as down; its state is then
					// reset for the next press.
					direction = OnPointerUp(l_PointCntr, dragCurrPosition);
				}

				//reset values
				m_pointerStartPositions[l_PointCntr] = Vector2.zero;
				m_stationaryTimes[l_PointCntr] = 0.0f;
				m_pointerDown[l_PointCntr] = false;
				m_gestureReady[l_PointCntr] = true;
			}
		}

		return direction;
	}

	/// <summary>
	/// The Vector2 move is widened to Vector3 here and narrowed back for evaluation, so z plays no
	/// part.
	/// </summary>
	protected InputDirection GetSwipeResult(Vector3 _direction) {
		InputDirection direction = EvaluateSwipeDirection(_direction);
		Debug.Log(string.Format("[{0}] Input Evaluated: {1}", GetType().ToString(), direction));
		
		return direction;
	}

	abstract protected bool IsPointerDown(int _id);
	abstract protected bool IsPointerUp(int _id);
	abstract protected bool IsPointerHeld(int _id);
	abstract protected Vector2 GetPointerPosition(int _id);

	protected InputDirection EvaluateSwipeDirection(Vector2 _moveVec) {
		// swipe direction evaulation.
		InputDirection direction = InputDirection.NONE;

		// The angle is brought into 0 to 360 degrees and split into four 90-degree sectors. For
		// example, (0, 10) is 90 and UP. (-10, -10) is 225 and LEFT, because the upper bounds are
		// inclusive. (10, -10) is -45, then 315, and DOWN.
		float angle = Mathf.Atan2(_moveVec.y, _moveVec.x) * Mathf.Rad2Deg;
		angle += angle < 0 ? 360 : 0;
		
		// Evaluate if it is within the 'Diagonal area'
		if (angle > 45 && angle <= 135) {
			direction = InputDirection.UP;
		} else if (angle > 135 && angle <= 225) {
			direction = InputDirection.LEFT;
		} else if (angle > 225 && angle <= 315) {
			direction = InputDirection.DOWN;
		} else {// 316 - 44
			direction = InputDirection.RIGHT;
		}

		return direction;
	}
}
