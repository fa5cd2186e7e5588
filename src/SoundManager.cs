using System.Collections.Generic;
using UnityEngine;
using ZenvaVio;

/// <summary>
/// Keeps what is playing: the music and the effects started and not stopped. There is no audio
/// device, so it only tracks and logs.
/// </summary>
public class SoundManager : SingletonBehaviour<SoundManager>
{
	private string m_bgm = string.Empty;
	private int m_bgmStarts;
	private readonly List<string> m_sfx = new List<string>();

	public string bgm { get { return m_bgm; } }
	/// <summary>
	/// Times the music was started or restarted.
	/// </summary>
	public int bgmStarts { get { return m_bgmStarts; } }
	public IList<string> playingSfx { get { return m_sfx.AsReadOnly(); } }

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void PlaySfx(string _id)
	{
		if (string.IsNullOrEmpty(_id)) { return; }
		if (!m_sfx.Contains(_id)) { m_sfx.Add(_id); }
		Debug.Log("[Sound] sfx " + _id);
	}

	public void StopSfx(string _id)
	{
		m_sfx.Remove(_id);
	}

	/// <summary>
	/// The music already playing restarts only when _replay is true.
	/// </summary>
	public void PlayBgm(string _id, bool _replay)
	{
		if (string.IsNullOrEmpty(_id) || (_id == m_bgm && !_replay)) { return; }
		m_bgm = _id;
		m_bgmStarts++;
		Debug.Log("[Sound] bgm " + _id);
	}

	public void StopBgm(string _id)
	{
		if (_id == m_bgm) { m_bgm = string.Empty; }
	}

	public bool IsBgmPlaying(string _id)
	{
		return !string.IsNullOrEmpty(_id) && _id == m_bgm;
	}
}
