/*
 * Plays audio on game state changes. Entering PLAY starts the background track; entering RETRY
 * plays a whistle and schedules a countdown warning; leaving RETRY stops the countdown effect. The
 * handler is hooked up only if the GamePlayAttribute singleton exists at Awake.
 */
using UnityEngine;

using ZenvaVio;

/// <summary>
/// Game play music.
/// </summary>
public class GamePlayMusic : CustomBehaviour {
	[SerializeField] string m_gamePlayMusic = "BGM_GAME";

    [SerializeField] private string m_retrySoundFx = "UI_WHISTLE_CONTINUE";
    [SerializeField] private string m_warningSoundFx = "UI_COUNTDOWN";
    [SerializeField] private float m_warningStartTime = 5.0f;
	
    private void Awake()
    {
        if(null != SingletonBehaviour<GamePlayAttribute>.instance)
        {
            SingletonBehaviour<GamePlayAttribute>.instance.onStateChange += OnGameStateChange;
        }
    }

    private void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
    {
        switch(_next)
        {
            // If the track is already playing, it is not restarted, so returning to PLAY keeps the
            // music going.
            case GamePlayAttribute.GameState.PLAY:
                // Play game play only if gameplay music is currently not playing.
                if (!SoundPlayer.IsBgmPlaying(m_gamePlayMusic))
                    SoundPlayer.PlayBgm(m_gamePlayMusic, false);
                break;
            case GamePlayAttribute.GameState.RETRY:
                SoundPlayer.PlaySfx(m_retrySoundFx);
                if(null != SingletonBehaviour<GameController>.instance)
                {
                    // The warning fires m_warningStartTime seconds before the retry wait ends: a
                    // 10 s wait with the 5 s default gives a 5 s delay.
                    float delayTime = SingletonBehaviour<GameController>.instance.retryWaitTime - m_warningStartTime;
                    Timer timer = Timer.GetTimer("Warning Timer");
                    timer.onFinishCallback += PlayWarningSound;
                    timer.CountDown(delayTime);
                }
                break;
        }

        switch (_prev)
        {
            case GamePlayAttribute.GameState.RETRY:
                SoundPlayer.StopSfx(SoundFx.COUNT_DOWN);
                break;
        }
    }

    private void PlayWarningSound()
    {
        // The timer can finish after the game has left RETRY, so the warning plays only if a retry
        // is still pending.
        if (SingletonBehaviour<GamePlayAttribute>.instance.gameState == GamePlayAttribute.GameState.RETRY)
            SoundPlayer.PlaySfx(m_warningSoundFx);
    }
}
