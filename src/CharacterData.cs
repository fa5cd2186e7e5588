/// <summary>
/// What a character is doing; a player that is DEAD ends the run's PLAY state.
/// </summary>
public static class CharacterData {
	public enum State {
		NONE = -1,
		RUN,
		JUMP,
		SLIDE,
		FLY,
		KNOCKBACK,
		DEAD
	}
}
