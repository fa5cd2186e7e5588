/*
 * Shows the player's currency in a label. Start waits frame by frame until the persistent-data
 * singleton exists, then Update copies its currency value each frame.
 */
using UnityEngine;
using System.Collections;
using ZenvaVio;

public class ShopMangoUI : MonoBehaviour
{
	[SerializeField]
	UILabel m_mango = null;
	PlayerPersistantData m_playerInfo = null;

	IEnumerator Start()
	{
		while( null == PlayerPersistantData.instance )
		{
			yield return null;
		}
		m_playerInfo = PlayerPersistantData.instance;
	}

	void Update()
	{
		if( null != m_mango && null != m_playerInfo )
			m_mango.text = m_playerInfo.currency.ToString();
	}
}
