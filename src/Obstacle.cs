using UnityEngine;

/// <summary>
/// Something in the way: an invincible player smashes it, a player hitting its side is sent back
/// to the lane it came from, and any other hit costs a life and knocks the player back.
/// </summary>
public class Obstacle : LevelObject {
	public enum CollisionResult {
		NONE,
		GRAZE,
		PLAYER_HIT,
		OBJECT_DESTROYED
	}

	public enum ObjectSize {
		SMALL,
		LARGE
	}

	[SerializeField]
	private ObjectSize m_size = ObjectSize.SMALL;

	public ObjectSize size {
		get {
			return m_size;
		}
	}

	public CollisionResult collisionResult { get; private set; }

	protected override void OnCollideWithCharacter(GameCharacter _character, CollisionInfo _collisionInfo) {
		Player player = _character as Player;
		if (null == player) {
			return;
		}

		if (player.isInvincible) {
			collisionResult = CollisionResult.OBJECT_DESTROYED;
			Hide();
		} else if (Mathf.Abs(_collisionInfo.offset.x) >= collider.bounds.extents.x) {
			collisionResult = CollisionResult.GRAZE;
			player.Graze();
		} else {
			collisionResult = CollisionResult.PLAYER_HIT;
			// A hit counts once; Show makes the obstacle touchable again when it is reused.
			collider.enabled = false;
			GamePlayAttribute.instance.life -= 1;
			player.Knockback();
		}
	}
}
