/*
 * Shows a localized message label for a set time, with optional show and hide clips. It hooks into
 * achievement unlocks and game state changes. A RETRY state may produce a nudge giving the score
 * gap to the player's leaderboard target. An achievement unlock shows the achievement text for
 * m_notificationTime seconds. Display starts the shared Timer, and the Timer's finish plays the
 * hide clip through Hide. Update deactivates the object once the counter is zero and no hide clip
 * is still playing.
 */
using UnityEngine;
using ZenvaVio;

[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(Timer))]
public class NotificationMessage : GamePlayUI
{
    [SerializeField]
    private float m_notificationTime = 3f;

    [SerializeField]
    private UILabel m_messages;

    [SerializeField]
    private Localization m_localizationPrefab;

    [SerializeField]
    private string m_continueMsgKey = "MSG_CONTINUE_NUDGE";

    [SerializeField]
    private string m_achievementMsgKey = "MSG_ACHIEVEMENT_NOTIFY";

    [SerializeField]
    private AnimationClip m_displayAnimation;

    [SerializeField]
    private AnimationClip m_hideAnimation;

    private Timer m_timer;

    protected override void Awake()
    {
        base.Awake();

        m_timer = gameObject.GetComponent<Timer>();
        // Hide only starts the hide clip; the object itself is switched off later, in Update.
        m_timer.onFinishCallback += Hide;

        // A Localization instance is created from the prefab when none exists yet, so that later
        // lookups of Localization.instance find one.
        if ((null == Localization.instance) && (null != m_localizationPrefab))
        {
            Instantiate(m_localizationPrefab);
        }
    }

    private void Start()
    {
        AchievementManager achievementManager = AchievementManager.instance;
        achievementManager.achievementUnlockCallback += this.OnAchievementUnlocked;

        // The object starts hidden. The achievement subscription was made just before this, so
        // unlock callbacks still arrive while it is inactive.
        gameObject.SetActive(false);
    }

    protected override void OnGameStateChange(GamePlayAttribute.GameState _prev, GamePlayAttribute.GameState _next)
    {
        // Only RETRY tries to show the nudge, and that attempt can return early without changing
        // visibility. Every other state hides the message.
        switch (_next)
        {
            case GamePlayAttribute.GameState.RETRY:
                {
                    ShowSNSNotification();
                    break;
                }

            default:
                {
                    this.gameObject.SetActive(false);
                    break;
                }
        }
    }

    public void Display(string _text, float _notificationTime)
    {
        gameObject.SetActive(true);
        m_messages.text = _text;
        // With no Localization instance, the label keeps its current font.
        m_messages.trueTypeFont = null != Localization.instance ? Localization.instance.currentLanguageFont : m_messages.trueTypeFont;

        m_timer.CountDown(_notificationTime);

        if (null != m_displayAnimation)
        {
            animation.Play(m_displayAnimation.name);
        }
    }

    public void Hide()
    {
        if (null != m_hideAnimation)
        {
            animation.Play(m_hideAnimation.name);
        }
    }

    private void ShowSNSNotification()
    {
        SocialManager social = SocialManager.instance;
        Localization localization = Localization.instance;
        KickOffBonusManager bonus = KickOffBonusManager.instance;
        PlayerScore score = PlayerScore.instance;

        if ((null == social) || (!social.IsConnectedToFB()))
        {
            Debug.LogWarning("[NotificationMessage.ShowSNSNotification] SocialManager is null or player does not connect to social network.");
            return;
        }

        if (null == localization)
        {
            Debug.LogWarning("[NotificationMessage.ShowSNSNotification] Cannot find Localization instance.");
            return;
        }

        if (null == bonus)
        {
            Debug.LogWarning("[NotificationMessage.ShowSNSNotification] Cannot find KickOffBonusManager instance.");
            return;
        }

        if (null == score)
        {
            Debug.LogWarning("[NotificationMessage.ShowSNSNotification] Cannot find PlayerScore instance.");
            return;
        }

        // A rank of 0 is logged as a top ranker, so there is no one above to chase.
        if (bonus.playerRank == 0)
        {
            Debug.Log("This player is a top ranker on leaderboard.");
            return;
        }

        PlayerInfo target = bonus.targetInfo;
        int targetScore = target.Score;
        int currentScore = score.currentScore;
        // For example, a target score of 1500 and a current score of 1200 give a gap of 300.
        int diff = targetScore - currentScore;

        // A player already past the target gets no message. A gap of exactly 0 still shows one.
        if (diff < 0)
        {
            return;
        }

        string text = localization.Get(m_continueMsgKey);
        // The localized template gets the gap as argument 0 and the target's name as argument 1.
        text = string.Format(text, diff, target.Name);       

        // A countdown of float.MaxValue keeps the nudge up until the next state change hides it.
        Display(text, float.MaxValue);
    }

    private void OnAchievementUnlocked(Achievement _achievement, Achievement.Tier _tier)
    {
        if (null != m_messages)
        {
            Localization localization = Localization.instance;
            string text = localization.Get(m_achievementMsgKey);
            // The text is the localized header, a newline, and then the achievement description in
            // double quotes.
            text = text + "\n" + "\"" + AchievementManager.GetLocalizedAchievementDescription(_achievement, _tier) + "\"";

            Display(text, m_notificationTime);
        }
    }

    private void Update()
    {
        // Both conditions must hold: the timer has reached zero, and the hide clip is missing or
        // finished.
        if ((m_timer.counter == 0f) && (null == m_hideAnimation || !animation.IsPlaying(m_hideAnimation.name)))
        {
            gameObject.SetActive(false);
        }
    }
}
