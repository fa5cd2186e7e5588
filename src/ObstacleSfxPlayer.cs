/*
 * Plays a sound for each obstacle collision the obstacle manager reports, chosen by the collision
 * result: graze, player hit or destroyed object, with LARGE obstacles getting the big smash sound
 * and every other size the small one. It subscribes in Start only when the manager exists, and
 * other results play nothing.
 */
using UnityEngine;
using ZenvaVio;

public class ObstacleSfxPlayer : MonoBehaviour
{
	[SerializeField]
	protected string m_playerDamageSound = "PC_HIT";
	[SerializeField]
	protected string m_playerGrazeSound = string.Empty;
	[SerializeField]
	protected string m_smallObjectDestroyedSound = "ENV_SMASH_OBJ_SMALL";
	[SerializeField]
	protected string m_bigObjectDestroyedSound = "ENV_SMASH_OBJ_BIG";

	private void Start()
	{
		if (null != ObstacleManager.instance)
		{
			ObstacleManager.instance.onPlayerHitObstacle += OnPlayerHitObstacle;
		}
	}

	private void OnPlayerHitObstacle(Obstacle _obstacle, Player _player)
	{
		switch (_obstacle.collisionResult)
		{
			case Obstacle.CollisionResult.GRAZE:
				SoundPlayer.PlaySfx(m_playerGrazeSound);
				break;
			case Obstacle.CollisionResult.PLAYER_HIT:
				SoundPlayer.PlaySfx(m_playerDamageSound);
				break;
			case Obstacle.CollisionResult.OBJECT_DESTROYED:
				if (_obstacle.size ==  Obstacle.ObjectSize.LARGE)
				{
					SoundPlayer.PlaySfx(m_bigObjectDestroyedSound);
				}
				else
				{
					SoundPlayer.PlaySfx(m_smallObjectDestroyedSound);
				}
				break;
		}
	}
}
