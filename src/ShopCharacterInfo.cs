/*
 * Fills the shop's score, currency and level labels from PlayerPersistantData and PlayerScore, and
 * animates the XP bar from the prevData snapshot up to the current values. Start places the bar at
 * the previous XP fraction with the bar disabled, waits half a second, then enables it and calls
 * UpdatePlayerInfo to start a tween. When a tween ends, OnTweenProgressDone either steps prevData
 * up one level and starts the next fill, or copies the current data into prevData once the bar
 * matches it. While the component is enabled, a "highscore_updated" message refreshes the high
 * score label.
 */
using System.Collections;
using UnityEngine;
using ZenvaVio;

public class ShopCharacterInfo : CustomBehaviour
{
    [SerializeField] private UILabel m_currentScore;
    [SerializeField] private UILabel m_highScore;
    [SerializeField] private UILabel m_distance;
    [SerializeField] private UILabel m_levelBonus;
    [SerializeField] private UILabel m_kickOffBonus;
    [SerializeField] private UILabel m_dribbleBonus;
    [SerializeField] private UILabel m_mango;
    [SerializeField] private UILabel m_playerLevel;
    [SerializeField] private UIProgressBar m_xpBar;
    [SerializeField] private UILabel m_xpPercent;
    private TweenProgressBar m_tweenProgress;
    private EventDelegate m_tweenFinishedEvent;

	/// <summary>
	/// Registration here is paired with Unregister in OnDisable, so a disabled panel gets no
	/// messages.
	/// </summary>
	void OnEnable() {
		
		Messenger.Register( "highscore_updated", OnHighscoreUpdated );
	}

	void OnDisable() {
		
		Messenger.Unregister( "highscore_updated", OnHighscoreUpdated );
	}

	private void OnHighscoreUpdated() {
	
		var playerData = SingletonBehaviour<PlayerPersistantData>.instance;
        if( null != playerData &&
            null != m_highScore ) {

            m_highScore.text = playerData.highScore.ToString();
        }
    }

    public void UpdatePlayerInfo()
    {
        var playerData = SingletonBehaviour<PlayerPersistantData>.instance;
        var playerScore = SingletonBehaviour<PlayerScore>.GetInstanceOrCreate( "PlayerScore" );
        if( null == playerData ||
            null == playerScore ) {

            return;
        }

        var prevPlayerData = playerData.prevData;

        if( null != m_currentScore ) {
            int currentScore = playerScore.currentScore;
            // A current score of 0 falls back to the last saved score.
            if( 0 == currentScore ) {
                currentScore = playerData.lastScore;
            }
            m_currentScore.text = currentScore.ToString();
        }
        if( null != m_highScore ) {
            m_highScore.text = playerData.highScore.ToString();
        }
        if( null != m_distance ) {
            m_distance.text = ( ( int )playerScore.distance ).ToString();
        }
        if( null != m_levelBonus ) {
            m_levelBonus.text = playerScore.levelBonus.ToString();
        }
        if( null != m_kickOffBonus ) {
            m_kickOffBonus.text = playerScore.kickOffBonus.ToString();
        }
        if( null != m_dribbleBonus ) {
            m_dribbleBonus.text = playerScore.dribbleBonus.ToString();
        }
        if( null != m_mango ) {
            m_mango.text = playerData.currency.ToString();
        }

        if( null != m_playerLevel ) {
            // Shown one-based from prevData, so the label moves up one level at a time as each
            // full bar finishes.
            m_playerLevel.text = ( prevPlayerData.level + 1 ).ToString();
        }

        if( null != m_xpBar && 
            m_xpBar.enabled ) {

            var charLevelDb = Singleton<CharacterLevelDb>.instance;
            if( null == charLevelDb ) {
                return;
            }
            var levelFrom = prevPlayerData.level;
            var levelTo = playerData.level;
            float targetValue = 0f;
            // Any level gap targets a full bar: from prev level 2 to level 4, the bar fills twice,
            // then fills to the current XP fraction.
            if( levelTo - levelFrom > 0 ) {
                targetValue = 1f;
            }
            else if( levelTo == levelFrom ) {
                targetValue = playerData.xp / charLevelDb.GetXp( levelTo );
                if( targetValue == 1f ) {
                    Debug.LogError( "This is not supposed to happen. Should have levelled up player when xp = next_xp_to_level_up." );
                    return;
                }
            }
            
            // kick off tween to update player xp percentage
            var interpolateValue = targetValue - m_xpBar.value;
            // Only forward movement starts a tween, and none starts while one is running; when the
            // level went down, the target stays 0 and nothing happens.
            if( interpolateValue > 0f ) {
                if( null == m_tweenProgress ||
                    m_tweenProgress.isFinished ) {
                    Debug.Log( "interpolate value = " + m_xpBar.value + " to " + targetValue );
                    // A full bar takes 1.5 seconds, so going from 0.2 to 1.0 takes 1.2 seconds.
                    float duration = Mathf.Abs( interpolateValue * 1.5f );
                    m_tweenProgress = TweenProgressBar.Begin( m_xpBar.gameObject, duration, m_xpBar.value, targetValue );
                    m_tweenProgress.onFinished.Add( m_tweenFinishedEvent );
                }
            }
        }
    }

    private void SetProgressBarValue( float value )
    {
        if( null != m_xpBar ) {
            m_xpBar.value = value;            
            if( null != m_xpPercent ) {
                // Truncates, not rounds: 0.456 shows as "45%".
                m_xpPercent.text = ( ( int )( m_xpBar.value * 100 ) ).ToString() + "%";
            }
        }
    }

    void OnTweenProgressDone()
    {
        if( null == m_tweenProgress ) {
            return;
        }

        m_tweenProgress.onFinished.Remove( m_tweenFinishedEvent );

        if( null == m_xpBar ) {
            return;
        }

        var playerData = SingletonBehaviour<PlayerPersistantData>.instance;
        if( null == playerData ) {
            Debug.LogError( "PlayerPersistantData is missing." );
            return;
        }
        PlayerPersistantData.PlayerData prevPlayerData = playerData.prevData;

        // A full bar means one level was completed: reset to empty, advance prevData by one level
        // and start the next tween.
        if( m_xpBar.value >= 1 ) {
            SetProgressBarValue( 0f );
            if( prevPlayerData.level < playerData.level ) {
                prevPlayerData.level++;
            }
            UpdatePlayerInfo();
        }

        // Once the level matches and the bar has reached the current XP fraction, prevData catches
        // up, so later calls start no tween.
        if( playerData.level == prevPlayerData.level &&
            Mathf.Approximately( playerData.xpPercent, m_xpBar.value ) ) {
            
            prevPlayerData.CopyFromPersistantData( playerData );
        }
    }

	IEnumerator Start() {

        if( null == SingletonBehaviour<PlayerPersistantData>.instance ) {
            yield break;
        }

        var prevXp = SingletonBehaviour<PlayerPersistantData>.instance.prevData.xpPercent;
        Debug.Log( "prev xp = " + prevXp );
        // A full previous fraction starts the bar empty.
        if( prevXp == 1f ) {
            prevXp = 0f;
        }

        SetProgressBarValue( prevXp );
        if( null != m_xpBar ) {
            // UpdatePlayerInfo starts no tween while the bar is disabled, so the first call only
            // fills the labels.
            m_xpBar.enabled = false;
        }

        UpdatePlayerInfo();
        yield return new WaitForSeconds( 0.5f );

        if( null != m_xpBar ) {
            m_xpBar.enabled = true;
        }
        UpdatePlayerInfo();

    }
    void Awake() {
        
        // Created once, so the same delegate instance is added to and removed from onFinished.
        m_tweenFinishedEvent = new EventDelegate( OnTweenProgressDone );
    }
}
