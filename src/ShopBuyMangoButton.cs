/*
 * Button handler that instantiates the assigned MangoPopup prefab, if set.
 */
using UnityEngine;
using ZenvaVio;

public class ShopBuyMangoButton : CustomBehaviour
{
	[SerializeField] MangoPopup m_mangoPopupPrefab;

	public void OnPressed() {

		if( null != m_mangoPopupPrefab ) {
			Instantiate( m_mangoPopupPrefab );
		}
	}
}
