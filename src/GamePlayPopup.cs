/*
 * Popup base that caches the game-state and player-score singletons in Awake and routes state
 * changes to OnGameStateChange, which subclasses override. The subscription is removed in
 * OnDestroy.
 */
using UnityEngine;

public class GamePlayPopup : Popup 
{
	protected GamePlayAttribute gameData { get; private set; }
	protected PlayerScore playerScore { get; private set; }

	protected override void Awake()
	{
		base.Awake();

		gameData = ZenvaVio.SingletonBehaviour<GamePlayAttribute>.instance;
		playerScore = ZenvaVio.SingletonBehaviour<PlayerScore>.GetInstanceOrCreate("PlayerScore");

		if( null != gameData )
		{
			gameData.onStateChange += OnGameStateChange;
		}
	}

	protected virtual void OnDestroy()
	{
		if( null != gameData )
		{
			gameData.onStateChange -= OnGameStateChange;
		}
	}

	protected virtual void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
	{

	}
}
