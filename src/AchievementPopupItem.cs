/*
 * Draws one achievement row: trophy icon, star, bar, progress text, localized description and a
 * claim button, all driven by the achievement's rewardIndex, the number of tiers already claimed.
 * Assigning an achievement triggers the draw; pressing claim calls Achievement.Claim, which pays
 * out through the manager's handler, and the row is redrawn either at once or when the button's
 * scale tween finishes. A fully claimed achievement swaps the reward group for the completion
 * group.
 */
using UnityEngine;
using ZenvaVio;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UIDragScrollView))]
[RequireComponent(typeof(UISprite))]
[RequireComponent(typeof(AutoResizeWidget))]
public class AchievementPopupItem : CustomBehaviour
{
    const string STAR_INACTIVE_ICON = "icon_star_off";
    /// <summary>
    /// Indexed by rewardIndex 0 to 3: no claims yet shows the plain trophy, three claims the gold
    /// one.
    /// </summary>
    static string[] TROPHY_ICONS = new string[]
    {
        "icon_normal_trophy",
        "icon_bronze_trophy",
        "icon_silver_trophy",
        "icon_gold_trophy"
    };
    /// <summary>
    /// Also indexed by rewardIndex; the last slot repeats gold so a fully claimed row, at index 3,
    /// still finds an entry.
    /// </summary>
    static string[] STAR_ICONS = new string[]
    {
        "icon_star_bronze_on",
        "icon_star_silver_on",
        "icon_star_gold_on",
        "icon_star_gold_on"
    };
    
    [SerializeField] UISlider m_slider;             // UISlider component

    [SerializeField] UISprite m_icon;               // UISprite component

    [SerializeField] UILabel m_descriptions;        // UILabel component

    [SerializeField] UIButton m_claimButton;        // Button component

    [SerializeField] UILabel m_rewardLabel;         // UILabel component

    [SerializeField] UISprite[] m_stars;            // Array of UISprite components

    [SerializeField] UILabel m_progressLabel;      // UILabel component

    [SerializeField] Transform m_rewardRoot;        // Parent of reward features (button, coins, progress)

    [SerializeField] Transform m_completeRoot;      // Parent of completeness features (trophy, checkmark)

    [SerializeField] TweenColor m_progressBarTweenColor;

    [SerializeField] SelfDestroy m_rewardCollectFxPrefab;

    [SerializeField] int m_anchorWidthOffset = 0;

    /// <summary>
    /// Used only when it holds exactly six entries, one per value of Option.instance.language.
    /// </summary>
    [SerializeField] int[] m_desciptionSizes;

    private Achievement m_achievement;
    private EventDelegate m_onClaimButtonFinishAnimate;

    public Achievement achievement
    {
        set
        {
            m_achievement = value;

            if(null != value)
            {
                UpdateProgression();
            }
        }
    }

    void Awake()
    {
        if(null != m_claimButton)
        {
            // Built once so the very same delegate can be added to and later removed from the
            // tween's onFinished list.
            m_onClaimButtonFinishAnimate = new EventDelegate(ClaimReward);
        }
    }

    public UIPanel scrollRoot
    {
        set
        {
            if(null == value)
                return;

            // RequireComponent on the class ensures this component exists.
            var autoResizeWidget = gameObject.GetComponent<AutoResizeWidget>();
            autoResizeWidget.UpdateAnchor(value, m_anchorWidthOffset);
        }
    }

    // Method for reload from inside.
    private void UpdateProgression()
    {
        if(null == m_achievement)
        {
            EnableButton(false, Achievement.Tier.BRONZE);
            return;
        }

        // Indicator of the target achievement currently.
        int rewardIndex = m_achievement.rewardIndex;

        // The bar shows the tier awaiting claim, not the tier being filled, so with bronze filled
        // but unclaimed it stays full. rewardIndex can only reach 3 once every tier is filled,
        // because claiming needs rewardIndex below tier, so the MAX check also keeps this index in
        // range.
        float progress = (Achievement.Tier.MAX == m_achievement.tier) ? 1.0f : m_achievement.progresses[rewardIndex];

        // Will display remaining achievement target if current achievement hasn't been claimed.
        int target = (rewardIndex == (int)Achievement.Tier.MAX) ? m_achievement.targets[(int)Achievement.Tier.GOLD] : m_achievement.targets[rewardIndex];

        if(m_achievement.rewardIndex == (int)Achievement.Tier.MAX) // If all achievements have been claimed.
        {
            if(null != m_completeRoot) 
                m_completeRoot.gameObject.SetActive(true);

            if(null != m_rewardRoot) 
                m_rewardRoot.gameObject.SetActive(false);
        }
        else
        {
            if(null != m_completeRoot) 
                m_completeRoot.gameObject.SetActive(false);

            if(null != m_rewardRoot)
                m_rewardRoot.gameObject.SetActive(true);

            if(null != m_rewardLabel) 
                m_rewardLabel.text = m_achievement.currentReward.ToString();
        }

        if(null != m_descriptions) 
        {
            // rewardIndex 3 is cast to MAX, which the description helper maps to the gold target.
            m_descriptions.text = AchievementManager.GetLocalizedAchievementDescription(m_achievement, (Achievement.Tier)m_achievement.rewardIndex);
                      
            m_descriptions.trueTypeFont = Localization.instance.currentLanguageFont;
            
            if(null != Option.instance && null != m_desciptionSizes && m_desciptionSizes.Length == 6)
                m_descriptions.fontSize = m_desciptionSizes[(int)Option.instance.language];
        }
        
        // The single star lights in the claimable tier's colour once that tier's bar is full.
        m_stars[0].spriteName = (1.0 <= progress) ? STAR_ICONS[rewardIndex] : STAR_INACTIVE_ICON;

        if(null != m_slider)
            m_slider.value = progress;

        if(null != m_icon)
            m_icon.spriteName = TROPHY_ICONS[rewardIndex];

        // Turns the filled fraction back into units; for example, progress 0.5 of target 200 shows
        // 100/200.
        if(null != m_progressLabel) 
            m_progressLabel.text = Mathf.RoundToInt(progress * target).ToString() + "/" + target.ToString();

        // Enable or disable button display
        EnableButton(m_achievement.canClaim, m_achievement.tier);

        if(null != m_progressBarTweenColor)
        {
            m_progressBarTweenColor.enabled = m_achievement.canClaim;
    
            // With the pulse tween off, the bar is reset to the tween's start colour rather than
            // keeping whatever colour the tween last reached.
            if (!m_achievement.canClaim) 
            {
                UISprite barSprite = m_progressBarTweenColor.gameObject.GetComponent<UISprite>();
                barSprite.color = m_progressBarTweenColor.from;
            }
        }
    }

    /// <summary>
    /// Child widgets of the button take the default colour when a claim is possible or the tier is
    /// MAX, and the disabled colour otherwise; the button's own widget is skipped.
    /// </summary>
    private void EnableButton(bool _enable, Achievement.Tier _tier)
    {
        if(null == m_claimButton)
            return;

        UIWidget[] widgets = m_claimButton.gameObject.GetComponentsInChildren<UIWidget>();

        for (int i = 0, count = widgets.Length; i < count; i++) 
        {
            // Avoid affecting the button itself. We only need to change the widgets underneath the button.
            if(widgets[i].transform == m_claimButton.transform)
            {
                continue;
            }

            // Set color buttom and label widgets when button is enable or disable
            if(_enable || Achievement.Tier.MAX == _tier)
            {
                widgets[i].color = m_claimButton.defaultColor;
            }
            else
            {
                widgets[i].color = m_claimButton.disabledColor;
            }
        }

        m_claimButton.isEnabled = _enable;
    }

    public void OnClaim()
    {
        // Data related processing for collecting achievement reward
        m_achievement.Claim();

        // These are processing for visual effect when reward is collected

        TweenScale tweenScale = (null != m_claimButton) ? m_claimButton.gameObject.GetComponent<TweenScale>() : null;
        // With a scale tween the redraw waits for the tween to finish; without one it happens at
        // once.
        if(null != tweenScale)
        {
            tweenScale.onFinished.Add(m_onClaimButtonFinishAnimate);
        }
        else
        {
            ClaimReward();
        }

        if(null != m_rewardCollectFxPrefab)
        {
            SelfDestroy fx = Instantiate(m_rewardCollectFxPrefab) as SelfDestroy;
            fx.transform.parent = m_claimButton.transform;
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localScale = Vector3.one;
            fx.gameObject.layer = Global.waterLayer;
        }
    }

    // Callback methods after button animated
    private void ClaimReward()
    {
        // Update progression and UI data for new achievements.
        UpdateProgression();

        // Remove the callback
        TweenScale buttonAnimate = (null != m_claimButton) ? m_claimButton.gameObject.GetComponent<TweenScale>() : null;
        if(null != buttonAnimate)
        {
            buttonAnimate.onFinished.Remove(m_onClaimButtonFinishAnimate);
        }
    }
}
