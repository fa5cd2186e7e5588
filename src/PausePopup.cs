using UnityEngine;

public class PausePopup : GamePlayPopup 
{
	/// <summary>
	/// Visible only in PAUSE, and any other state hides it.
	/// </summary>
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

    protected override void OnClose (Result _result)
    {
        base.OnClose (_result);

        // Resumes at the gameplay time scale from gameData rather than at 1, so any speed setting
        // in gameData is kept.
        gameData.gameState = GamePlayAttribute.GameState.PLAY;
        Time.timeScale = gameData.timeScale;
    }
}
