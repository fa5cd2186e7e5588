/*
 * Shows its own game object only while the game state is PAUSE and hides it for every other state.
 */
using UnityEngine;

public class PausePopup : GamePlayPopup 
{
	protected override void OnGameStateChange (GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
    {
        switch (_next)
        {
            case GamePlayAttribute.GameState.PAUSE:
                {
                    this.gameObject.SetActive(true);
                    break;
                }

            default:
                {
                    this.gameObject.SetActive(false);
                    break;
                }
        }
	}
}
