// Stand-in for the Unity engine (not rebuilt): the object model (Object, GameObject, Component, Transform, behaviours).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine {
	public class Object {
		static int s_nextId;
		internal int m_id = ++s_nextId;
		internal bool m_destroyed;
		string m_name = "";
		public virtual string name { get { return m_name; } set { m_name = value; } }
		internal Object CloneRaw() { Object o = (Object)MemberwiseClone(); o.m_id = ++s_nextId; return o; }

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && m_destroyed; }
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
		public static void Destroy(Object obj) { if ((object)obj != null) Engine.s_destroys.Add(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			if ((object)go != null) go.transform.root.gameObject.m_keep = true;
		}
		public static T FindObjectOfType<T>() where T : Object { T[] all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type t) {
			List<Object> r = new List<Object>();
			foreach (GameObject go in Engine.s_objects.ToArray()) {
				if (!go.live) continue;
				if (t.IsInstanceOfType(go)) r.Add(go);
				foreach (Component c in go.m_components) if (t.IsInstanceOfType(c) && !c.m_destroyed) r.Add(c);
			}
			return r.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal List<Component> m_components = new List<Component>();
		internal bool m_active = true, m_asset, m_keep, m_dying;
		/// <summary>
		/// A plain field here that takes any int, while Unity's layer setter accepts only layers 0
		/// to 31 and logs an error otherwise.
		/// </summary>
		public int layer;
		public bool isStatic;
		/// <summary>
		/// A plain field that takes any string, unlike Unity, whose tag setter throws for a tag
		/// that is not defined.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name) {
			this.name = name;
			Transform t = new Transform();
			t.m_go = this;
			m_components.Add(t);
			Engine.s_objects.Add(this);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy { get { for (Transform t = transform; t != null; t = t.m_parent) if (!t.m_go.m_active) return false; return true; } }
		// In the scene (not an asset), active in the hierarchy and not being destroyed.
		internal bool live {
			get {
				for (Transform t = transform; t != null; t = t.m_parent) { GameObject g = t.m_go; if (!g.m_active || g.m_asset || g.m_dying || g.m_destroyed) return false; }
				return true;
			}
		}
		public void SetActive(bool value) {
			if (m_active == value) return;
			m_active = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			Component c = Engine.NewComponent(type, this);
			Engine.InitFields(c, 0);
			Engine.Refresh(this);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type t) { foreach (Component c in m_components) if (t.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() { return m_components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray(); }
		public T GetComponentInChildren<T>() { T[] all = GetComponentsInChildren<T>(); return all.Length > 0 ? all[0] : default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> r = new List<T>();
			Collect(transform, includeInactive, r);
			return r.ToArray();
		}
		static void Collect<T>(Transform t, bool inactive, List<T> r) {
			if (!inactive && !t.m_go.activeInHierarchy) return;
			foreach (Component c in t.m_go.m_components) if (c is T) r.Add((T)(object)c);
			foreach (Transform ch in t.m_children) Collect(ch, inactive, r);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool found = false;
			if (live) foreach (Component c in m_components.ToArray()) if (c is MonoBehaviour && !c.m_destroyed) found |= Engine.Call((MonoBehaviour)c, methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) {
			foreach (GameObject go in Engine.s_objects) if (go.name == name && go.live) return go;
			return null;
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public class Component : Object {
		internal GameObject m_go;
		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go.transform; } }
		public override string name { get { return m_go.name; } set { m_go.name = value; } }
		public T GetComponent<T>() { return m_go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { m_go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_go.SendMessage(methodName, options); }
		public Collider collider { get { return m_go.collider; } }
		public Rigidbody rigidbody { get { return m_go.rigidbody; } }
		public Animation animation { get { return m_go.animation; } }
	}

	public sealed class Transform : Component {
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		internal Vector3 m_pos, m_scale = Vector3.one;
		internal Quaternion m_rot = Quaternion.identity;

		public Vector3 localPosition { get { return m_pos; } set { m_pos = value; } }
		public Vector3 localScale { get { return m_scale; } set { m_scale = value; } }
		public Vector3 position {
			get { return m_parent == null ? m_pos : m_parent.TransformPoint(m_pos); }
			set { m_pos = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return m_parent == null ? m_rot : m_parent.rotation * m_rot; }
			set { m_rot = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale); } }

		public Vector3 TransformPoint(Vector3 p) {
			p = m_rot * Vector3.Scale(m_scale, p) + m_pos;
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(m_rot) * (p - m_pos);
			return new Vector3(Div(p.x, m_scale.x), Div(p.y, m_scale.y), Div(p.z, m_scale.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
		public void Translate(Vector3 v) { position += rotation * v; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null) p.m_children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.Refresh(m_go);
		}
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
	}

	public class Behaviour : Component {
		[SerializeField] internal bool m_enabled = true;
		public bool enabled {
			get { return m_enabled; }
			set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour) Engine.RefreshEnabled((MonoBehaviour)this); }
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool m_awoken, m_started, m_onEnabled;
		internal List<Coroutine> m_coroutines;
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return Engine.StartCoroutine(this, Engine.Invoke(this, methodName, null) as IEnumerator, methodName); }
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.m_method == methodName); }
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type t) {
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(t, true);
			Engine.InitFields(o, 0);
			return o;
		}
	}

	public sealed class Coroutine {
		internal IEnumerator m_routine;
		internal string m_method;
		internal bool m_done;
		internal object m_wait;
		internal double m_until;
		internal int m_frame;
		internal Coroutine m_waiter;
	}
	public sealed class WaitForSeconds {
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute {
		/// <summary>
		/// Min and max are dropped in this stub, while Unity keeps them as fields for the
		/// inspector's slider.
		/// </summary>
		public RangeAttribute(float min, float max) { }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type t) { m_Type0 = t; }
	}
}
