using UnityEngine;

public class ButtonClickFX : MonoBehaviour 
{
#region Inspector

	public GameObject m_particlePrefab = null;
	public LayerMask m_effectsLayer = 0;

#endregion

	public void OnClick()
	{		
		Vector3 _pos = UICamera.lastHit.point;

		GameObject _particleGo = Instantiate(m_particlePrefab) as GameObject;
		_particleGo.transform.localPosition = _pos;
		_particleGo.transform.localScale = Vector3.one;
		// Takes one off the mask's raw value to get the layer number.
		_particleGo.layer = m_effectsLayer - 1;
	}
}
