/*
 * Disables itself when the label or game data is missing.
 */
using UnityEngine;

public class GamePlayLabel : GamePlayUI
{
	[SerializeField]
	protected UILabel m_label;

	void OnEnable()
	{
		if(null == m_label || null == gameData)
		{
			enabled = false;
		}
	}
}
