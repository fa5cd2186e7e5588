// Replaces NGUI's Localization and UILocalize (NGUI is a paid UI library that can't be had): texts
// by key from Data/Localization.txt ("key = text" lines, one language), and a label that shows one.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Localization : ZenvaVio.SingletonBehaviour<Localization>
{
	[SerializeField] private Font m_font = null;

	private Dictionary<string, string> m_texts = null;

	public Font currentLanguageFont { get { return m_font; } }

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The text for the key; a missing key gives the key back.
	/// </summary>
	public string Get(string _key)
	{
		if (null == m_texts) { Load(); }
		string text;
		return (null != _key && m_texts.TryGetValue(_key, out text)) ? text : _key;
	}

	/// <summary>
	/// Lines starting with # are comments; \n in a text is a line break.
	/// </summary>
	private void Load()
	{
		m_texts = new Dictionary<string, string>();
		foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", "Localization.txt")))
		{
			int eq = line.IndexOf('=');
			if (eq > 0 && !line.StartsWith("#"))
			{
				m_texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			}
		}
	}
}

[RequireComponent(typeof(UILabel))]
public class UILocalize : MonoBehaviour
{
	public string key;

	/// <summary>
	/// Raised after each Localize, so that listeners can format the new text.
	/// </summary>
	public event Action<UILocalize> onFinishLocalize;

	private bool m_started = false;

	protected virtual void OnEnable()
	{
		if (m_started) { Localize(); }
	}

	protected virtual void Start()
	{
		m_started = true;
		Localize();
	}

	/// <summary>
	/// Sets the label's text to the key's text; an empty key takes the label's text as the key.
	/// </summary>
	public void Localize()
	{
		UILabel label = GetComponent<UILabel>();
		if (string.IsNullOrEmpty(key)) { key = label.text; }
		Localization loc = Localization.instance;
		label.text = null != loc ? loc.Get(key) : key;
		if (null != onFinishLocalize) { onFinishLocalize(this); }
	}
}
