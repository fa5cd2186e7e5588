using ZenvaVio;

/// <summary>
/// A mango: the player touching it gains mangoMultiplier mangoes.
/// </summary>
[UnityEngine.RequireComponent(typeof(Homing))]
public class Coin : LevelObject {
	protected override void OnCollideWithCharacter(GameCharacter _character, CollisionInfo _collisionInfo) {
		if (_character is Player) {
			GamePlayAttribute gameData = GamePlayAttribute.instance;
			gameData.mango += gameData.mangoMultiplier;
			Messenger.Invoke("mango_collected");
		}
	}
}
