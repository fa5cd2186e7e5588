/// <summary>
/// A power-up on the track; its manager runs the effect of data when the player picks it up.
/// </summary>
public class Item : LevelObject {
	public ItemData data { get; set; }
}
