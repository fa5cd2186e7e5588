/*
 * Maps four configurable keys to dodge left, dodge right, jump and slide directions for the base
 * input queue.
 */
using UnityEngine;

public class KeyboardInputHandler : InputHandler {
	[SerializeField]
	private KeyCode m_dodgeLeftKey = KeyCode.A;
	[SerializeField]
	private KeyCode m_dodgeRightKey = KeyCode.D;
	[SerializeField]
	private KeyCode m_jumpKey = KeyCode.W;
	[SerializeField]
	private KeyCode m_slidingKey = KeyCode.S;

	private void Start() {
		// The handler starts disabled and yields input only after something enables it.
		enabled = false;
	}

	protected override InputDirection InterpretInput() {
		// Input is read only on frames with a fresh key press; when several keys are held, left
		// wins, then right, then jump, then slide.
		if (Input.anyKeyDown) {
			InputDirection direction = InputDirection.NONE;
			if (Input.GetKey(m_dodgeLeftKey)) {
				direction = InputDirection.LEFT;
			} else if (Input.GetKey(m_dodgeRightKey)) {
				direction = InputDirection.RIGHT;
			} else if (Input.GetKey(m_jumpKey)) {
				direction = InputDirection.UP;
			} else if (Input.GetKey(m_slidingKey)) {
				direction = InputDirection.DOWN;
			}
			return direction;
		}
		return InputDirection.NONE;
	}
}
