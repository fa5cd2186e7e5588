using UnityEngine;

/// <summary>
/// A character's collider touching a level object, and its offset from the object's collider centre.
/// </summary>
public struct CollisionInfo {
	public Collider collider;
	public Vector3 offset;
}
