using ZenvaVio;

/// <summary>
/// Sets the player flying (it rises to ascendHeight); coins then come from the flying queue.
/// </summary>
public class GliderItemBehaviour : ItemBehaviour
{
	protected override void StartEffect()
	{
		m_player.isFlying = true;
		Messenger.Invoke(GamePlayMessage.PLAYER_FLYING);
	}

	protected override void StopEffect()
	{
		m_player.isFlying = false;
		Messenger.Invoke(GamePlayMessage.PLAYER_LANDING);
	}
}
