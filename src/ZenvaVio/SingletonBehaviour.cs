using UnityEngine;

namespace ZenvaVio {
	/// <summary>
	/// One live instance of T per world. The instance is found lazily (subclasses keep their own
	/// Awake), and a destroyed instance is looked up again.
	/// </summary>
	public class SingletonBehaviour<T> : CustomBehaviour where T : MonoBehaviour {
		private static T s_instance;

		public static T instance {
			get {
				if (null == s_instance) { s_instance = FindObjectOfType<T>(); }
				return s_instance;
			}
		}

		public static T GetInstanceOrCreate(SingletonBehaviour<T> _prefab) {
			bool newInstance;
			return GetInstanceOrCreate(_prefab, out newInstance);
		}

		/// <summary>
		/// Clones the prefab when no instance exists; a null prefab makes a GameObject named after T.
		/// </summary>
		public static T GetInstanceOrCreate(SingletonBehaviour<T> _prefab, out bool _newInstance) {
			_newInstance = null == instance;
			if (_newInstance) {
				s_instance = null == _prefab ? Create(typeof(T).Name) : Instantiate(_prefab) as T;
			}
			return s_instance;
		}

		public static T GetInstanceOrCreate(string _name) {
			bool clean;
			return GetInstanceOrCreate(_name, out clean);
		}

		/// <summary>
		/// _clean tells that the instance was made by this call, so its caller may destroy it.
		/// </summary>
		public static T GetInstanceOrCreate(string _name, out bool _clean) {
			_clean = null == instance;
			if (_clean) {
				s_instance = Create(string.IsNullOrEmpty(_name) ? typeof(T).Name : _name);
			}
			return s_instance;
		}

		private static T Create(string _name) {
			return new GameObject(_name).AddComponent<T>();
		}
	}
}
