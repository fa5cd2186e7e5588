/*
 * Plays the track named by m_bgmId when the object starts and, if m_stopOnChangeScene is set,
 * stops that track when the object is destroyed.
 */
using UnityEngine;

public class BgmPlayer : ZenvaVio.CustomBehaviour
{
	[SerializeField]
	private string m_bgmId = string.Empty;

	[SerializeField]
	private bool m_doNotReplay = true;

	[SerializeField]
	private bool m_stopOnChangeScene = true;

	// Use this for initialization
	private void Start () 
	{
		// The second argument is true only when m_doNotReplay is off.
		SoundPlayer.PlayBgm(m_bgmId, !m_doNotReplay);
	}

	private void OnDestroy()
	{
		if (m_stopOnChangeScene)
		{
			SoundPlayer.StopBgm(m_bgmId);
		}
	}
}
