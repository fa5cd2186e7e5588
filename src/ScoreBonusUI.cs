/*
 * Shows a running bonus total whenever PlayerScore reports a bonus. Bonuses that arrive while the
 * show timer is still running add to the total; otherwise the total restarts. Each bonus restarts
 * the timer, plays the tween forward, updates the text and plays a sound. When the timer expires,
 * Update plays the tween in reverse and a fly-off label copying the total, or deactivates the
 * object if there is no tween. OnTweenEnd clears the total after the reverse tween.
 */
using UnityEngine;
using System.Collections;
using ZenvaVio;

public class ScoreBonusUI : GamePlayUI
{	
    [SerializeField]
    private float m_showTime = 5f;
    
    [SerializeField]
    private TweenPosition m_tweenAnimation = null;
    
    [SerializeField]
    private UISprite m_bonusBar = null;
    
    [SerializeField]
    private UILabel m_bonusText = null;
    
    [SerializeField]
    private UILabel m_animateBonusFx = null;
    
    [SerializeField]
    private string m_bonusSfx = "PC_BONUS";
    
    private Timer m_timer;
    private int m_accumulatingBonus;
    private float m_leftAnchor;
    private bool m_showing;
    
    protected override void Awake()
    {
        base.Awake();
		
        // The Timer is added at runtime, since this class does not require one.
        m_timer = gameObject.AddComponent<Timer>();
        m_accumulatingBonus = 0;
		
        if(null != m_bonusBar)
        {
            m_leftAnchor = m_bonusBar.leftAnchor.absolute;
        }
		
        m_showing = false;
    }
    
    private IEnumerator Start ()
    {
        // Start is a coroutine that waits frame by frame until PlayerScore exists, then
        // subscribes.
        while(null == PlayerScore.instance)
        {
            yield return null;
        }
		
        PlayerScore.instance.bonusCallback += OnPlayerReceiveBonus;
		
        if(null != m_animateBonusFx)
        {
            m_animateBonusFx.enabled = false;
        }
    }
    
    protected override void OnDestroy ()
    {
        base.OnDestroy();
		
        if(null != PlayerScore.instance)
        {
            // Unsubscribing stops bonus callbacks from reaching a destroyed object.
            PlayerScore.instance.bonusCallback -= OnPlayerReceiveBonus;
        }
    }
	
    protected override void OnGameStateChange (GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
    {
		
    }
    
    private void OnPlayerReceiveBonus(int _bonus)
    {
        // With no tween the expiry deactivates the object, so each bonus shows it again.
        gameObject.SetActive(true);

        // For example, 50 and then 30 within the show time display "+80". A bonus of 20 after
        // expiry displays "+20".
        if(m_timer.counter != 0f)
        {
            m_accumulatingBonus += _bonus;
        }
        else
        {
            m_accumulatingBonus = _bonus;
        }
		
        m_timer.CountDown(m_showTime);
		
        if(null != m_tweenAnimation)
        {
            m_tweenAnimation.enabled = true;
            m_tweenAnimation.PlayForward();
        }
		
        if(null != m_bonusText)
        {
            m_bonusText.text = "+" + m_accumulatingBonus;
        }
		
        m_showing = true;
		
        SoundPlayer.PlaySfx(m_bonusSfx);
    }
	
    public void OnTweenEnd()
    {
        // The total is cleared only when the reverse, hiding tween ends or when there is no tween.
        // A forward end keeps it.
        if(null == m_tweenAnimation || m_tweenAnimation.direction == AnimationOrTween.Direction.Reverse)
        {
            m_accumulatingBonus = 0;
        }
    }
    
    private void Update ()
    {
        // m_showing makes this expiry branch run once per show.
        if(m_showing && m_timer.counter == 0f)
        {
            if(null != m_tweenAnimation)
            {
                m_tweenAnimation.enabled = true;
                m_tweenAnimation.PlayReverse();
				
                if(null != m_animateBonusFx)
                {
                    m_animateBonusFx.enabled = true;
                    m_animateBonusFx.animation.Rewind();
                    m_animateBonusFx.animation.Play();
                    UITweener[] tweens = m_animateBonusFx.gameObject.GetComponents<UITweener>();
					
                    for(int i = 0; i < tweens.Length; ++i)
                    {
                        tweens[i].ResetToBeginning();
                        tweens[i].PlayForward();
                    }
					
                    // The fly-off label copies the total that was on screen.
                    m_animateBonusFx.text = m_bonusText.text;
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
			
            m_showing = false;
        }
		
        // The fly-off label is disabled again once its animation has stopped.
        if(null != m_animateBonusFx && !m_animateBonusFx.animation.isPlaying)
        {
            m_animateBonusFx.enabled = false;
        }
    }
}
