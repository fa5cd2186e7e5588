/// <summary>
/// A character that can kick what it runs into.
/// </summary>
public interface IKickable {
	void Kick();
}
