/*
 * Feeds the pointer swipe logic from the mouse, treating each pointer index as a mouse button
 * index.
 */
using UnityEngine;

public class MouseInputHandler : PointerInputHandler {
	/*******************************************
	 * Mouse oriented input handling.
	 *******************************************/
	protected override bool IsPointerDown(int _id) {
		return Input.GetMouseButtonDown(_id);
	}
	
	protected override bool IsPointerUp(int _id) {
		return Input.GetMouseButtonUp(_id);	
	}

	protected override bool IsPointerHeld(int _id) {
		return Input.GetMouseButton(_id);
	}
	
	/// <summary>
	/// Every button index gets the same cursor position, with its z dropped.
	/// </summary>
	protected override Vector2 GetPointerPosition(int _id) {
		Vector3 mousePosition = Input.mousePosition;
		Vector2 v2Point = Vector2.zero;

		v2Point.x = mousePosition.x;
		v2Point.y = mousePosition.y;
		
		return v2Point;
	}
}
