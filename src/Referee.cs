using UnityEngine;

/// <summary>
/// Runs behind the player, keeping the offset it had from the player at Reset; its lane is
/// followed smoothly.
/// </summary>
public class Referee : GameCharacter {
	[SerializeField]
	private float m_followRate = 5f;

	private Vector3 m_offset;

	public Player player { get; set; }

	public void Reset(Vector3 _position) {
		cachedTransform.position = _position;
		m_offset = _position - player.cachedTransform.position;
		state = CharacterData.State.RUN;
	}

	private void Update() {
		if (pause) {
			return;
		}
		Vector3 pos = cachedTransform.position;
		Vector3 target = player.cachedTransform.position + m_offset;
		pos.x = Mathf.Lerp(pos.x, target.x, m_followRate * Time.deltaTime);
		pos.z = target.z;
		cachedTransform.position = pos;
	}
}
