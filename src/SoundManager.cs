using UnityEngine;
using ZenvaVio;

/// <summary>
/// Keeps the music playing. There is no audio device, so it logs the effects and music it starts
/// and stops.
/// </summary>
public class SoundManager : SingletonBehaviour<SoundManager>
{
	private string m_bgm = string.Empty;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void PlaySfx(string _id)
	{
		if (string.IsNullOrEmpty(_id)) { return; }
		Debug.Log("[Sound] sfx " + _id);
	}

	public void StopSfx(string _id)
	{
		Debug.Log("[Sound] stop " + _id);
	}

	/// <summary>
	/// The music already playing restarts only when _replay is true.
	/// </summary>
	public void PlayBgm(string _id, bool _replay)
	{
		if (string.IsNullOrEmpty(_id) || (_id == m_bgm && !_replay)) { return; }
		m_bgm = _id;
		Debug.Log("[Sound] bgm " + _id);
	}

	public void StopBgm(string _id)
	{
		if (!IsBgmPlaying(_id)) { return; }
		m_bgm = string.Empty;
		Debug.Log("[Sound] stop " + _id);
	}

	public bool IsBgmPlaying(string _id)
	{
		return !string.IsNullOrEmpty(_id) && _id == m_bgm;
	}
}
