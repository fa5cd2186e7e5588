using UnityEngine;
using ZenvaVio;

/// <summary>
/// Player options: the language, one of six (its index picks per-language values such as font
/// sizes).
/// </summary>
public class Option : SingletonBehaviour<Option>
{
	public enum Language { ENGLISH, THAI, JAPANESE, KOREAN, CHINESE_SIMPLIFIED, CHINESE_TRADITIONAL }

	[SerializeField] private Language m_language = Language.ENGLISH;

	public Language language { get { return m_language; } }

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
