using UnityEngine;

/// <summary>
/// Sets one coordinate of a local position.
/// </summary>
public static class TransformExtension {
	public static void SetLocalX(this Transform _transform, float _x) {
		Vector3 pos = _transform.localPosition;
		pos.x = _x;
		_transform.localPosition = pos;
	}

	public static void SetLocalY(this Transform _transform, float _y) {
		Vector3 pos = _transform.localPosition;
		pos.y = _y;
		_transform.localPosition = pos;
	}
}
