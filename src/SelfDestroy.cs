using System.Collections;
using UnityEngine;

/// <summary>
/// Destroys its GameObject m_lifeTime seconds after it starts, e.g. an effect left to finish.
/// </summary>
public class SelfDestroy : MonoBehaviour {
	[SerializeField]
	private float m_lifeTime = 2f;

	private IEnumerator Start() {
		yield return new WaitForSeconds(m_lifeTime);
		Destroy(gameObject);
	}
}
