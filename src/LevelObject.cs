using System;
using UnityEngine;
using ZenvaVio;

/// <summary>
/// A pooled track object. A character running into its trigger gets OnCollideWithCharacter, and a
/// player also raises playerCollisionCallback for the object's manager.
/// </summary>
public class LevelObject : CustomBehaviour {
	public Action<LevelObject, Player> playerCollisionCallback;

	private Renderer[] m_renderers;

	public bool isHidden { get; private set; }
	public float timeStamp { get; set; }
	public int prefabHashID { get; set; }

	protected virtual void Awake() {
		m_renderers = GetComponentsInChildren<Renderer>();
	}

	/// <summary>
	/// Shown objects can be seen and touched; hidden ones are neither.
	/// </summary>
	public void Show() {
		SetVisible(true);
	}

	public void Hide() {
		SetVisible(false);
	}

	private void SetVisible(bool _visible) {
		isHidden = !_visible;
		collider.enabled = _visible;
		foreach (Renderer r in m_renderers) {
			r.enabled = _visible;
		}
	}

	private void OnTriggerEnter(Collider _other) {
		GameCharacter character = _other.GetComponent<GameCharacter>();
		if (null == character) {
			return;
		}

		CollisionInfo info;
		info.offset = _other.bounds.center - collider.bounds.center;
		OnCollideWithCharacter(character, info);

		Player player = character as Player;
		if (null != player && null != playerCollisionCallback) {
			playerCollisionCallback(this, player);
		}
	}

	protected virtual void OnCollideWithCharacter(GameCharacter _character, CollisionInfo _collisionInfo) {
	}
}
