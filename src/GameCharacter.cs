using System;
using ZenvaVio;

/// <summary>
/// Base of the characters on the track: a state that reports its changes, and a pause for all of them.
/// </summary>
public class GameCharacter : CustomBehaviour {
	public static bool pause;

	public event Action<CharacterData.State, CharacterData.State> onStateChange;

	private CharacterData.State m_state = CharacterData.State.NONE;

	public CharacterData.State state {
		get {
			return m_state;
		}
		protected set {
			if (value == m_state) {
				return;
			}
			CharacterData.State prev = m_state;
			m_state = value;
			if (null != onStateChange) {
				onStateChange(prev, value);
			}
		}
	}
}
