/*
 * Tweens a UIProgressBar's value between from and to and writes it as a whole percentage to a
 * child UILabel. Each OnEnable registers a one-shot finish handler and clears isFinished.
 * OnFinished sets value to to and marks the tween finished. Begin configures a tween and completes
 * it at once when the duration is not positive.
 */
using UnityEngine;

[RequireComponent(typeof(UIProgressBar))]
public class TweenProgressBar : UITweener 
{
    private UIProgressBar m_progress = null;
    private UILabel m_label = null;
    private EventDelegate m_tweenFinishedEvent = null;
    /// <summary>
    /// This starts true, so a tween that was never enabled reads as finished.
    /// </summary>
    private bool m_finished = true;
    
    [Range(0f, 1f)]
    public float from = 1f;

    [Range(0f, 1f)]
    public float to = 1f;
    
    public float value { get; set; }
    public bool isFinished { get { return m_finished; } private set { m_finished = value; } }
    
    public UIProgressBar cachedTarget
    {
        get 
        {
            if( null == m_progress )
            {
                m_progress = GetComponent<UIProgressBar>();
            }
            return m_progress;
        }   
    }
    
    public UILabel cachedLabel
    {
        get
        {
            if( null == m_label )
            {
                m_label = GetComponentInChildren<UILabel>();
            }
            return m_label;
        }
    }
    
    private void Awake()
    {
        m_tweenFinishedEvent = new EventDelegate(OnFinished);
        // The handler is one-shot, so OnEnable adds it again on every enable.
        m_tweenFinishedEvent.oneShot = true;
    }

    private void OnEnable()
    {
        onFinished.Add(m_tweenFinishedEvent);
        isFinished = false;
    }
    
    private void OnDisable()
    {}
    
    protected override void OnUpdate(float factor, bool isFinished)
    {
        // update value
        value = Mathf.Lerp(from, to, factor);

        if( null != cachedTarget )
        {
            cachedTarget.value = value;
        }

        if ( null != cachedLabel )
        {
            // The percentage is truncated. A value of 0.456 shows as "45%".
            cachedLabel.text = ((int)(value * 100f)).ToString() + "%";
        }
    }
    
    private void OnFinished()
    {
        // The handler is removed explicitly here too, since Begin can call OnFinished directly.
        onFinished.Remove(m_tweenFinishedEvent);

        // set value to target.
        value = to;
        
        isFinished = true;
    }
    
    static public TweenProgressBar Begin(GameObject go, float duration, float fromValue, float toValue)
    {
        TweenProgressBar tween = UITweener.Begin<TweenProgressBar>(go, duration);
        tween.from = fromValue;
        tween.to = toValue;

        // With zero or negative duration the end value is applied at once, the tween is
        // disabled and it counts as finished.
        if (duration <= 0f)
        {
            // Sampling at factor 1 runs OnUpdate with value set to to, so the bar and label jump
            // to the end.
            tween.Sample( 1f, true);
            tween.enabled = false;
            tween.OnFinished();
        }

        return tween;
    }
}
