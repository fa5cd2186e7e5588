/*
 * Keeps an ordered list of back buttons that survives scene loads. Register moves an already
 * listed button to the end, and each Escape press goes only to the last button, so the most
 * recently registered one handles back.
 */
using System.Collections.Generic;
using UnityEngine;
using ZenvaVio;

/// <summary>
/// The back key (Escape) presses the last registered back button.
/// </summary>
public class AndroidBackButtonManager : SingletonBehaviour<AndroidBackButtonManager>
{
	private readonly List<IAndroidBackButton> m_buttons = new List<IAndroidBackButton>();

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void Register(IAndroidBackButton _button)
	{
		m_buttons.Remove(_button);
		m_buttons.Add(_button);
	}

	public void UnRegister(IAndroidBackButton _button)
	{
		m_buttons.Remove(_button);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && m_buttons.Count > 0)
		{
			m_buttons[m_buttons.Count - 1].OnPressed();
		}
	}
}
