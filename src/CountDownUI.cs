/*
 * Counts down whole seconds on a label by rearming a one-second Timer after each tick.
 * CountDown(3) shows 3, then 2, then 1, and after the third second it hides the object and raises
 * onFinishCountDown.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ZenvaVio.Timer))]
public class CountDownUI : GamePlayUI 
{
	[SerializeField]
	protected UILabel		m_counter;
	[SerializeField]
	protected bool			m_realTime;

	public System.Action	onFinishCountDown;

	protected int			m_time;
	private ZenvaVio.Timer m_timer;

	protected ZenvaVio.Timer timer
	{
		get
		{
			// Fetched lazily and subscribed once, so repeated CountDown calls never add a second
			// UpdateTick handler.
			if(null == m_timer)
			{
				m_timer = gameObject.GetComponent<ZenvaVio.Timer>();
				m_timer.onFinishCallback += UpdateTick;
			}

			return m_timer;
		}
	}
	
	void Start()
	{
		// Stays hidden unless a countdown already started before Start ran.
		if(timer.counter == 0.0f)
		{
			gameObject.SetActive(false);
		}
	}

	public virtual void CountDown(int _time)
	{
		gameObject.SetActive(true);

		timer.CountDown(1.0f, m_realTime);

		m_time = _time;
		m_counter.text = _time.ToString();

		UITweener tween = m_counter.gameObject.GetComponent<UITweener>();
		if(null != tween)
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}

	public virtual void CountDown(int _time, float _delay)
	{
		gameObject.SetActive(true);
		StartCoroutine(Delay(_time, _delay));
	}

	protected virtual void OnCountDownFinish()
	{
		gameObject.SetActive (false);

		if(null != onFinishCountDown)
		{
			onFinishCountDown();
		}
	}

	private IEnumerator Delay(int _time, float _delay)
	{
		// A real-time countdown waits out its delay on unscaled time too, as time may be frozen.
		yield return m_realTime ? StartCoroutine(CoroutineUtils.WaitForRealSeconds(_delay)) : new WaitForSeconds(_delay);
		CountDown (_time);
	}

	protected void UpdateTick()
	{
        m_time--;
        // A starting value of zero or less still waits one second before finishing.
        if (m_time <= 0)
        {
            OnCountDownFinish();
        }
        else
        {
            CountDown(m_time);
        }
	}
}
