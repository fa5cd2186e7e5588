namespace ZenvaVio {
	/// <summary>
	/// Singleton whose data is loaded at Awake; subclasses say what Load, Save and Reset do.
	/// </summary>
	public class PersistantData<T> : SingletonBehaviour<T> where T : UnityEngine.MonoBehaviour {
		protected virtual void Awake() {
			Load();
		}

		public virtual void Load() {
		}

		public virtual void Save() {
		}

		public virtual void Reset() {
		}
	}
}
