/*
 * Displays a meter and icon for the item effect currently running, driven by ItemManager events. A
 * pickup restarts the Timer with the effect duration and picks the icon by item type. When the
 * effect is almost over, the icon tween starts and a countdown appears. When the effect stops,
 * both are reset and the meter hides. Update sets the meter fill from the Timer each frame.
 */
using UnityEngine;
using ZenvaVio;

[RequireComponent(typeof(Timer))]
public class PowerMeter : GamePlayUI 
{
    [SerializeField]
    private UISprite m_meter = null;

    [SerializeField]
    private UISprite m_icon = null;

    [SerializeField]
    private TweenAlpha m_iconTween = null;

    [SerializeField]
    private CountDownUI m_countDown = null;

    private Timer m_timer;

    /// <summary>
    /// This array is indexed by the integer value of the item type. Its order must follow that
    /// enum, and any value of 6 or more is out of range.
    /// </summary>
    private static readonly string[] ITEM_ICONS =
    {
        "icon_glider", "icon_magnet", "icon_nikiairshoe", "icon_rainbowsock", "icon_shieldvest", "icon_mango"
    };

    protected override void Awake()
    {
        base.Awake();

        m_timer = gameObject.GetComponent<Timer>();
    }

    private void Start ()
    {
        ItemManager itemManager = ItemManager.instance;

        if( null != itemManager )
        {
            itemManager.onPlayerPickupItem += OnPlayerPickupItem;
            itemManager.onEffectAlmostStop += OnItemEffectAlmostStop;
            itemManager.onEffectStop += OnItemEffectEnd;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// This is left empty on purpose, because visibility follows item events only.
    /// </summary>
    protected override void OnGameStateChange (GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
    {
        
    }

    private void OnPlayerPickupItem(ItemData _itemData)
    {
        // A new pickup restarts the timer, which refills the meter even if an earlier effect was
        // still running.
        m_timer.CountDown(_itemData.effectDuration);
        gameObject.SetActive(true);

        if (null != m_icon)
        {
            m_icon.spriteName = ITEM_ICONS[(int)_itemData.itemType];
        }

        if (null != m_countDown)
        {
            m_countDown.gameObject.SetActive(false);
        }
    }

    private void OnItemEffectEnd(ItemData _item)
    {
        if (null != m_iconTween)
        {
            // The tween value goes back to its start so the icon is not left mid-fade.
            m_iconTween.value = m_iconTween.from;
            m_iconTween.enabled = false;
        }

        if (null != m_countDown)
        {
            m_countDown.gameObject.SetActive(false);
        }

        gameObject.SetActive(false);
    }

    private void OnTimerStop(float _time)
    {
        gameObject.SetActive(false);
    }

    private void OnItemEffectAlmostStop(ItemData _item, float _remainingTime)
    {
        if (null != m_iconTween)
        {
            m_iconTween.enabled = true;
            m_iconTween.ResetToBeginning();
            m_iconTween.PlayForward();
        }

        if (null != m_countDown)
        {
            m_countDown.gameObject.SetActive(true);
            // The remaining time is truncated to whole seconds, so 2.9 shows as 2.
            m_countDown.CountDown((int)_remainingTime);
        }
    }

    private void Update ()
    {
        if (null != m_meter)
        {
            // The fill comes straight from the timer's reverseNormalizedTime each frame.
            m_meter.fillAmount = m_timer.reverseNormalizedTime;
        }
    }
}
