/*
 * Spawns the particle prefab where the last NGUI raycast hit when the button is clicked, at unit
 * scale and on the layer chosen by the effects mask.
 */
using UnityEngine;

public class ButtonClickFX : MonoBehaviour 
{
#region Inspector

	public GameObject m_particlePrefab = null;
	public LayerMask m_effectsLayer = 0;

#endregion

	public void OnClick()
	{		
		// The spawn point comes from the UI raycast, not from this button's transform.
		Vector3 _pos = UICamera.lastHit.point;

		GameObject _particleGo = Instantiate(m_particlePrefab) as GameObject;
		_particleGo.transform.localPosition = _pos;
		_particleGo.transform.localScale = Vector3.one;
		// The mask's single set bit gives the layer number.
		_particleGo.layer = (int)Mathf.Log(m_effectsLayer, 2);
	}
}
