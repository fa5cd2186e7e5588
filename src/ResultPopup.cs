/*
 * Runs the end-of-game result popup in phases. The phase setter stops the leaving phase's sound,
 * runs the entering phase's setup, and picks that phase's per-frame delegate, which Update then
 * calls. Start enters UPDATE_SCORE. UpdateScores counts the label up to the final score and then
 * switches to SHOW_RESULT. That phase celebrates and saves when the final score beats the stored
 * high score. Closing the popup destroys the character and the popup itself.
 */
using UnityEngine;
using ZenvaVio;
using System.Globalization;

public class ResultPopup : GamePlayPopup 
{
    private enum Phase
    {
        NONE = -1,
        UPDATE_SCORE = 0,
        SHOW_RESULT = 1,
        /// <summary>
        /// MAX sizes m_phaseUpdates, one slot per real phase.
        /// </summary>
        MAX
    }

    [SerializeField]
    private Localization m_localizationPrefab = null;

    /// <summary>
    /// Total time for count down score.
    /// </summary>
    [SerializeField]
    private int m_scoreUpdateTime = 3;

    /// <summary>
    /// This is the floor on count-up speed, in score units per second.
    /// </summary>
    [SerializeField]
    private int m_minUpdateStep = 30;

    [SerializeField]
    private UILabel m_scoreLabel = null;

    [SerializeField]
    private string m_scoreRunningSound = string.Empty;

    [SerializeField]
    private string m_topScoreSound = string.Empty;

    [SerializeField]
    private GameObject m_shiningPanel = null;

    [SerializeField]
    private PopupCharacter m_characterPrefab = null;

    private Phase m_phase = Phase.NONE;
    private PlayerPersistantData m_playerInfo = null;
    private PopupCharacter m_character = null;
    private float m_score = 0f;
    private float m_step = 0f;
    private float m_finalScore = 0f;
    private System.Globalization.NumberFormatInfo m_numberFormat;
    /// <summary>
    /// Only UPDATE_SCORE gets a delegate in Awake. The SHOW_RESULT slot stays null, so Update does
    /// nothing once results show.
    /// </summary>
    private System.Action[] m_phaseUpdates = new System.Action[(int)Phase.MAX];
    private System.Action m_currentPhaseUpdate;

    private Phase phase
    {
        get
        {
            return m_phase;
        }

        set
        {
            // Leaving UPDATE_SCORE stops the running-score sound.
            switch (m_phase)
            {
                case Phase.UPDATE_SCORE:
                {
                    SoundPlayer.StopSfx(m_scoreRunningSound);
                    break;
                }
                	
                default:
                {
                    break;
                }
            }

            

            switch (value)
            {
                case Phase.UPDATE_SCORE:
                {
                    if (null != m_shiningPanel)
                    {
                        m_shiningPanel.SetActive(false);
                    }

                    if (null != playerScore)
                    {
                        m_score = 0f;
                        m_finalScore = playerScore.currentScore;
                        // The step is in score units per second. A final score of 900 over 3
                        // seconds gives 300 per second. A score of 60 would give 20, which is
                        // raised to 30, so that count-up takes 2 seconds.
                        m_step = Mathf.Max(m_finalScore / m_scoreUpdateTime, m_minUpdateStep);

                        // play count down sound.
                        SoundPlayer.PlaySfx(m_scoreRunningSound);
                    }
                    else
                    {
                        // This nested set runs first, but the outer setter then records
                        // UPDATE_SCORE with UpdateScores as the delegate. The first UpdateScores
                        // call sees the score already equal to the final score and switches to
                        // SHOW_RESULT again.
                        phase = Phase.SHOW_RESULT;
                    }
                    break;
                }

                case Phase.SHOW_RESULT:
                {
                    if (null != m_playerInfo)
                    {
                        // Only strictly beating the stored high score counts, and the check runs
                        // before SaveHighScore.
                        if (m_finalScore > m_playerInfo.highScore)
                        {
                            // yeah!
                            if (null != m_character)
                            {
                                m_character.Yeah();
                            }

                            if (null != m_shiningPanel)
                            {
                                m_shiningPanel.SetActive(true);
                            }

                            if (null != ScoringSystem.instance)
                            {
                                ScoringSystem.instance.SaveHighScore();
                            }

                            // play sound for top score
                            SoundPlayer.PlaySfx(m_topScoreSound);
                        }
                    }
                    break;
                }

                default:
                {
                    break;
                }
            }

            // set current phase
            m_phase = value;

            // set phase update function.
            if (null != m_phaseUpdates)
            {
                // The delegate chosen here is the one Update calls each frame from now on.
                m_currentPhaseUpdate = m_phaseUpdates[(int)value];
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // The persistent player data is fetched or created with an empty key.
        m_playerInfo = PlayerPersistantData.GetInstanceOrCreate(string.Empty);

        if (null != m_characterPrefab)
        {
            m_character = Instantiate( m_characterPrefab ) as PopupCharacter;
        }

        if (null == Localization.instance)
        {
            Instantiate(m_localizationPrefab);
        }

        // A clone is writable, so the decimal digits can be set to 0 without touching the shared
        // current culture.
        m_numberFormat = ((CultureInfo)(CultureInfo.CurrentCulture.Clone())).NumberFormat;
        m_numberFormat.NumberDecimalDigits = 0;

        m_phaseUpdates[(int)Phase.UPDATE_SCORE] = UpdateScores;
    }

    private void Start()
    {
        // The count-up starts in Start, after Awake has filled the update table.
        phase = Phase.UPDATE_SCORE;
    }

    protected override void OnClose(Result _result)
    {
        base.OnClose (_result);

        if (null != m_character)
        {
            Destroy(m_character.gameObject);
        }

        SoundPlayer.StopSfx(m_scoreRunningSound);
        SoundPlayer.StopSfx(m_topScoreSound);

        // The popup destroys itself on close, so each result needs a new instance.
        Destroy(this.gameObject);
    }

    private void UpdateScores()
    {
        // The step is scaled by frame time. At 300 per second and 0.016 seconds, a frame adds 4.8.
        float step = m_step * Time.deltaTime;
        m_score = Mathf.Clamp( m_score + step, 0f, m_finalScore );

        // Any key press or touch skips straight to the final score.
        if( Input.anyKeyDown || Input.touchCount > 0 || Mathf.Approximately(m_score, m_finalScore))
        {
            m_score = m_finalScore;
            phase = Phase.SHOW_RESULT;
        }

        if( null != m_scoreLabel )
        {
            // The "N" format with 0 decimals adds group separators and rounds. In en-US, 12345.6
            // shows as "12,346".
            m_scoreLabel.text = m_score.ToString("N", m_numberFormat);
        }
    }

    private void Update ()
    {
        if (null != m_currentPhaseUpdate)
        {
            m_currentPhaseUpdate();
        }   
    }
}
