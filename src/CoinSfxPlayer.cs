/*
 * Plays a different sound for each coin the player collects, stepping through m_sfxList while
 * pickups keep coming and going back to its first entry when the combo timer finishes.
 */
using UnityEngine;
using ZenvaVio;

public class CoinSfxPlayer : MonoBehaviour
{
	[SerializeField]
	private float	m_comboTime = 0.6f;

	[SerializeField]
	private string[] m_sfxList = null;

	private int	m_currentSfx = 0;
	private Timer m_comboTimer;

	private void Awake()
	{
		m_comboTimer = gameObject.AddComponent<Timer>();
		m_comboTimer.onFinishCallback += OnComboFinish;
	}

	private void Start()
	{
		if(null != CoinManager.instance)
		{
			CoinManager.instance.onPlayerCollectCoin += OnPlayerCollectCoin;
		}
	}

	private void OnPlayerCollectCoin(Coin _coin)
	{
		// sound play
		if (null != m_sfxList && m_sfxList.Length > 0)
		{
			SoundPlayer.PlaySfx(m_sfxList[m_currentSfx]);
			// With three sounds the index goes 0, 1, 2, 2, and so on, staying on the last entry
			// until the combo ends.
			m_currentSfx = Mathf.Min(m_currentSfx + 1, m_sfxList.Length - 1);
			m_comboTimer.CountDown(m_comboTime);
		}
	}

	private void OnComboFinish()
	{
		m_currentSfx = 0;
	}
}
