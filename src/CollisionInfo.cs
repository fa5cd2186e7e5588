using UnityEngine;

/// <summary>
/// How a character touched a level object: its collider's offset from the object's collider centre.
/// </summary>
public struct CollisionInfo {
	public Vector3 offset;
}
