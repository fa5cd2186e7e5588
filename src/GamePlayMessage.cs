/// <summary>
/// Message name strings for the player's flying and landing events.
/// </summary>
public static class GamePlayMessage {
	public static string PLAYER_FLYING  = "player_flying";
	public static string PLAYER_LANDING = "player_landing";
}
