/// <summary>
/// Lets the player jump again in mid-air.
/// </summary>
public class ShoesItemBehaviour : ItemBehaviour
{
	protected override void StartEffect()
	{
		gameData.canDoubleJump = true;
	}

	protected override void StopEffect()
	{
		gameData.canDoubleJump = false;
	}
}
