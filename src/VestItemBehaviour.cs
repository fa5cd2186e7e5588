/// <summary>
/// Makes the player invincible, so obstacles run into are smashed.
/// </summary>
public class VestItemBehaviour : ItemBehaviour
{
	protected override void StartEffect()
	{
		m_player.isInvincible = true;
	}

	protected override void StopEffect()
	{
		m_player.isInvincible = false;
	}
}
