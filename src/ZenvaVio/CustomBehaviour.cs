using UnityEngine;

namespace ZenvaVio {
	/// <summary>
	/// MonoBehaviour that keeps its Transform after the first look-up.
	/// </summary>
	public class CustomBehaviour : MonoBehaviour {
		private Transform m_cachedTransform;

		public Transform cachedTransform {
			get {
				if (null == m_cachedTransform) { m_cachedTransform = transform; }
				return m_cachedTransform;
			}
		}
	}
}
