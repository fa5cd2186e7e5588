/*
 * Feeds the pointer swipe logic from touches, treating pointer index i as the i-th current touch.
 */
using UnityEngine;

public class TouchInputHandler : PointerInputHandler {

	protected override bool IsPointerDown(int _id) {
		return Input.touchCount > _id && Input.GetTouch(_id).phase == TouchPhase.Began;
	}
	
	protected override bool IsPointerUp(int _id) {
		if (Input.touchCount > _id) {
			Touch l_Touch = Input.GetTouch(_id);	
			return l_Touch.phase == TouchPhase.Ended || l_Touch.phase == TouchPhase.Canceled;
		}
		return false;
	}

	/// <summary>
	/// A Began touch does not count as held, so the press is recorded a frame later; Ended or
	/// Canceled reads as a release.
	/// </summary>
	protected override bool IsPointerHeld(int _id) {
		if (Input.touchCount > _id) {
			Touch l_Touch = Input.GetTouch(_id);				
			return l_Touch.phase == TouchPhase.Moved || l_Touch.phase == TouchPhase.Stationary;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the origin when there are fewer touches than the index.
	/// </summary>
	protected override Vector2 GetPointerPosition(int _id) {
		Vector2 l_Point = Vector2.zero;
		if (Input.touchCount > _id) {
			l_Point = Input.GetTouch(_id).position;	
		}
		return l_Point;
	}
}
