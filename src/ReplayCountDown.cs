/*
 * A countdown shown after resuming from pause. It freezes time while counting and restores a time
 * scale of 1 when done. Only a PAUSE to PLAY transition starts it, with countDownTime seconds.
 * Every other transition hides it.
 */
using UnityEngine;
using ZenvaVio;

[RequireComponent(typeof(Timer))]
public class ReplayCountDown : CountDownUI 
{
    [SerializeField]
    protected int m_countDownTime = 3;
    /// <summary>
    /// This is the serialized countdown length that OnGameStateChange uses, 3 seconds by default.
    /// </summary>
    public int countDownTime { get { return m_countDownTime; } }

    public override void CountDown(int _time)
    {
        // Time is frozen before the base countdown starts, so play stays still until
        // OnCountDownFinish.
        Time.timeScale = 0f;
        base.CountDown(_time);
    }

    public override void CountDown(int _time, float _delay)
    {
        Time.timeScale = 0f;
        base.CountDown(_time, _delay);
    }

    protected override void OnCountDownFinish()
    {
        base.OnCountDownFinish();
        // Sets 1, the normal speed that PauseButton restores when its popup closes.
        Time.timeScale = 1f;
    }

    protected override void OnGameStateChange (GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
    {
        // If the inherited m_counter is null, state changes are ignored entirely.
        if( null == m_counter )
        {
            return;
        }

        switch (_prev)
        {
            case GamePlayAttribute.GameState.PAUSE:
                {
                    switch (_next)
                    {
                        case GamePlayAttribute.GameState.PLAY:
                            {
                                CountDown(countDownTime);
                                break;
                            }

                        default:
                            {
                                gameObject.SetActive(false);
                                break;
                            }
                    }
                    break;
                }

            default:
                {
                    gameObject.SetActive(false);
                    break;
                }
        }
    }
}
