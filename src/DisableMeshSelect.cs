/*
 * Holds a single GameObject reference, m_representative, and has no behaviour of its own.
 */
using UnityEngine;

public class DisableMeshSelect : MonoBehaviour 
{
	public GameObject m_representative;
}
