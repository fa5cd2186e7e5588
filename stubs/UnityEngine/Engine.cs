// Stand-in for the Unity engine (not rebuilt): the host API (frame loop, scenes, prefabs, input) and the engine's inner work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Host {
	public static class Engine {
		// ---- host API ----
		public static float frameTime = 1f / 30f;
		public static bool mute;
		public static bool gameCenterAnswer;
		public static readonly List<Exception> exceptions = new List<Exception>();

		public static void AddScene(string name, int buildIndex, Action build) { s_scenes.RemoveAll(s => s.name == name); s_scenes.Add(new Scene { name = name, index = buildIndex, build = build }); }

		// An asset GameObject: never in the scene, gets no messages, is only cloned. A parent makes it a child of another prefab.
		public static GameObject Prefab(string name, Transform parent = null) {
			GameObject go = new GameObject(name);
			go.m_asset = true;
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		// Runs code that makes objects as a scene file would: Awake/OnEnable come after it returns, once fields are set.
		public static void Build(Action build) {
			s_defer++;
			try { build(); } finally { s_defer--; }
			if (s_defer == 0) { GameObject[] d = s_deferred.ToArray(); s_deferred.Clear(); foreach (GameObject go in d) Refresh(go); }
		}

		public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Frame(); }

		public static void SetKey(KeyCode key, bool down) {
			if (!down) s_keys.Remove(key);
			else if (s_keys.Add(key)) s_keysDown.Add(key);
		}
		public static void SetMouse(int button, bool down, Vector3 position) {
			s_mousePos = position;
			if (down && !s_mouse[button]) s_mouseDown[button] = true;
			if (!down && s_mouse[button]) s_mouseUp[button] = true;
			s_mouse[button] = down;
		}
		// The touches of the next frame only.
		public static void SetTouches(params Touch[] touches) { s_touches = touches; }

		public static void Send(string message, object arg) {
			foreach (MonoBehaviour mb in s_behaviours.ToArray()) if (!mb.m_destroyed && mb.m_go.live) Call(mb, message, arg);
		}

		public static void DefineLayer(string name, int index) { s_layers[name] = index; }

		public static string prefsPath {
			get { return s_prefsPath; }
			set { s_prefsPath = value; PlayerPrefs.Load(value); }
		}

		public static void Reset() {
			foreach (GameObject go in s_objects) { go.m_destroyed = true; foreach (Component c in go.m_components) c.m_destroyed = true; }
			s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_destroys.Clear(); s_loads.Clear(); s_scenes.Clear();
			s_deferred.Clear(); s_overlaps.Clear(); exceptions.Clear(); s_defer = 0; s_inFrame = false;
			s_time = s_realtime = 0; s_frame = 0; s_timeScale = 1; frameTime = 1f / 30f;
			s_keys.Clear(); s_keysDown.Clear(); s_touches = new Touch[0]; s_mousePos = Vector3.zero;
			for (int i = 0; i < 3; i++) s_mouse[i] = s_mouseDown[i] = s_mouseUp[i] = false;
			s_prefsPath = null; PlayerPrefs.DeleteAll();
			s_layers = BuiltInLayers();
			s_loadedLevel = -1; s_loadedLevelName = "";
			Random.seed = 0; Social.s_user = new SocialPlatforms.LocalUser(); gameCenterAnswer = false;
		}

		// ---- engine state ----
		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<Object> s_destroys = new List<Object>();
		internal static List<KeyValuePair<Scene, bool>> s_loads = new List<KeyValuePair<Scene, bool>>();
		internal static List<Scene> s_scenes = new List<Scene>();
		static List<GameObject> s_deferred = new List<GameObject>();
		static HashSet<long> s_overlaps = new HashSet<long>();
		static int s_defer;
		static bool s_inFrame;
		internal static double s_time, s_realtime;
		internal static int s_frame;
		internal static float s_timeScale = 1;
		internal static HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>();
		internal static bool[] s_mouse = new bool[3], s_mouseDown = new bool[3], s_mouseUp = new bool[3];
		internal static Vector3 s_mousePos;
		internal static Touch[] s_touches = new Touch[0];
		internal static Dictionary<string, int> s_layers = BuiltInLayers();
		internal static int s_loadedLevel = -1;
		internal static string s_loadedLevelName = "", s_prefsPath;

		internal class Scene { public string name; public int index; public Action build; }

		static Dictionary<string, int> BuiltInLayers() {
			return new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };
		}

		// ---- frame ----
		static void Frame() {
			s_inFrame = true;
			for (bool any = true; any; ) {
				any = false;
				foreach (MonoBehaviour mb in s_behaviours.ToArray()) {
					if (mb.m_started || !mb.m_awoken || !mb.m_enabled || mb.m_destroyed || !mb.m_go.live) continue;
					mb.m_started = any = true;
					Call(mb, "Start", null);
				}
			}
			// FixedUpdate runs exactly once per Step frame, between Start and Update, and no
			// physics step is taken. Unity instead runs FixedUpdate zero or more times per frame
			// on its own fixed timestep.
			Each("FixedUpdate");
			Triggers();
			Each("Update");
			foreach (Coroutine co in s_coroutines.ToArray()) {
				if (co.m_done || co.m_wait is WaitForEndOfFrame || co.m_frame == s_frame) continue;
				if (co.m_wait is Coroutine && !((Coroutine)co.m_wait).m_done) continue;
				if (co.m_wait is WaitForSeconds && s_time < co.m_until - 1e-6) continue;
				if (co.m_wait is WWW && !((WWW)co.m_wait).isDone) continue;
				Run(co);
			}
			Animate();
			Each("LateUpdate");
			foreach (Coroutine co in s_coroutines.ToArray()) if (!co.m_done && co.m_wait is WaitForEndOfFrame) Run(co);
			s_coroutines.RemoveAll(c => c.m_done);
			Object[] due = s_destroys.ToArray();
			s_destroys.Clear();
			foreach (Object o in due) DestroyNow(o);
			KeyValuePair<Scene, bool>[] loads = s_loads.ToArray();
			s_loads.Clear();
			foreach (KeyValuePair<Scene, bool> l in loads) Load(l.Key, l.Value);
			s_objects.RemoveAll(g => g.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_inFrame = false;
			s_time += frameTime * s_timeScale;
			s_realtime += frameTime;
			s_frame++;
			s_keysDown.Clear(); s_touches = new Touch[0];
			for (int i = 0; i < 3; i++) s_mouseDown[i] = s_mouseUp[i] = false;
		}

		static void Each(string message) {
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && mb.m_enabled && !mb.m_destroyed && mb.m_go.live) Call(mb, message, null);
		}

		/// <summary>
		/// Trigger detection does less than Unity. It compares the two colliders' world
		/// axis-aligned boxes instead of their real shapes. It needs no Rigidbody on either object,
		/// whereas Unity requires one on at least one of them. It only ever sends OnTriggerEnter,
		/// never OnTriggerStay or OnTriggerExit. Two colliders that are both solid get no message
		/// at all.
		/// </summary>
		static void Triggers() {
			List<Collider> cs = new List<Collider>();
			foreach (GameObject go in s_objects.ToArray())
				if (go.live) foreach (Component c in go.m_components) if (c is Collider && ((Collider)c).enabled && !c.m_destroyed) cs.Add((Collider)c);
			HashSet<long> now = new HashSet<long>();
			List<Collider> enter = new List<Collider>();
			for (int i = 0; i < cs.Count; i++) {
				Bounds bi = cs[i].bounds;
				for (int j = i + 1; j < cs.Count; j++) {
					Collider a = cs[i], b = cs[j];
					if (a.m_go == b.m_go || !(a.isTrigger || b.isTrigger) || !bi.Intersects(b.bounds)) continue;
					long key = (long)Math.Min(a.m_id, b.m_id) << 32 | (uint)Math.Max(a.m_id, b.m_id);
					now.Add(key);
					if (!s_overlaps.Contains(key)) { enter.Add(a); enter.Add(b); }
				}
			}
			s_overlaps = now;
			for (int i = 0; i < enter.Count; i += 2) {
				TriggerEnter(enter[i], enter[i + 1]);
				TriggerEnter(enter[i + 1], enter[i]);
			}
		}
		static void TriggerEnter(Collider self, Collider other) {
			if (!self.m_go.live || !other.m_go.live) return;
			foreach (Component c in self.m_go.m_components.ToArray()) if (c is MonoBehaviour && !c.m_destroyed) Call((MonoBehaviour)c, "OnTriggerEnter", other);
		}

		static void Animate() {
			foreach (GameObject go in s_objects.ToArray())
				if (go.live) foreach (Component c in go.m_components) if (c is Animation && ((Animation)c).enabled) ((Animation)c).Advance(Time.deltaTime);
		}

		// ---- scenes ----
		internal static void LoadLevel(string name, bool additive) {
			Scene s = s_scenes.Find(x => x.name == name);
			if (s == null) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			s_loads.Add(new KeyValuePair<Scene, bool>(s, additive));
		}
		static void Load(Scene s, bool additive) {
			if (!additive) {
				foreach (GameObject go in s_objects.ToArray())
					if (!go.m_destroyed && !go.m_asset && go.transform.m_parent == null && !go.m_keep) DestroyNow(go);
				s_loadedLevel = s.index;
				s_loadedLevelName = s.name;
			}
			Build(s.build);
			if (!additive) Send("OnLevelWasLoaded", s.index);
		}

		// ---- messages ----
		static Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		static MethodInfo Find(Type type, string name) {
			Dictionary<string, MethodInfo> cache;
			if (!s_methods.TryGetValue(type, out cache)) s_methods[type] = cache = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (cache.TryGetValue(name, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.ContainsGenericParameters && (m == null || mi.GetParameters().Length > m.GetParameters().Length)) m = mi;
			return cache[name] = m;
		}

		// Calls a message; a method returning IEnumerator runs as a coroutine. False when there is no such method.
		internal static bool Call(MonoBehaviour mb, string name, object arg) {
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) return false;
			IEnumerator e = Invoke(mb, m, arg) as IEnumerator;
			if (e != null) StartCoroutine(mb, e, null);
			return true;
		}
		internal static object Invoke(MonoBehaviour mb, string name, object arg) {
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
			return Invoke(mb, m, arg);
		}
		static object Invoke(MonoBehaviour mb, MethodInfo m, object arg) {
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (ArgumentException e) { Report(e); }
			return null;
		}
		internal static void Report(Exception e) {
			exceptions.Add(e);
			Debug.LogError(e.ToString());
		}

		// ---- activation ----
		// Brings a hierarchy's behaviours in line with its state: Awake on first activation, then OnEnable/OnDisable.
		internal static void Refresh(GameObject go) {
			if (s_defer > 0 && !go.m_dying) { s_deferred.Add(go); return; }
			bool live = go.live;
			foreach (Component c in go.m_components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				if (!live) StopCoroutines(mb, co => true);
				else if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake", null); }
				RefreshEnabled(mb);
				live = go.live;
			}
			foreach (Transform t in go.transform.m_children.ToArray()) Refresh(t.m_go);
		}
		internal static void RefreshEnabled(MonoBehaviour mb) {
			bool on = mb.m_awoken && mb.m_enabled && !mb.m_destroyed && mb.m_go.live;
			if (on == mb.m_onEnabled) return;
			mb.m_onEnabled = on;
			Call(mb, on ? "OnEnable" : "OnDisable", null);
		}

		internal static Component NewComponent(Type type, GameObject go) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_go = go;
			go.m_components.Add(c);
			if (c is MonoBehaviour) s_behaviours.Add((MonoBehaviour)c);
			return c;
		}

		internal static void DestroyNow(Object o) {
			if ((object)o == null || o.m_destroyed) return;
			GameObject go = o as GameObject;
			if (go != null) {
				List<GameObject> all = new List<GameObject>();
				Subtree(go.transform, all);
				foreach (GameObject g in all) g.m_dying = true;
				Refresh(go);
				foreach (GameObject g in all) foreach (Component c in g.m_components.ToArray()) Gone(c);
				foreach (GameObject g in all) g.m_destroyed = true;
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
				return;
			}
			Component comp = o as Component;
			if (comp == null) { o.m_destroyed = true; return; }
			if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
			Gone(comp);
			comp.m_go.m_components.Remove(comp);
		}
		static void Subtree(Transform t, List<GameObject> all) { all.Add(t.m_go); foreach (Transform c in t.m_children) Subtree(c, all); }
		static void Gone(Component c) {
			if (c.m_destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				mb.m_enabled = false;
				RefreshEnabled(mb);
				StopCoroutines(mb, co => true);
				if (mb.m_awoken) Call(mb, "OnDestroy", null);
			}
			c.m_destroyed = true;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method) {
			if (routine == null) return null;
			if (!mb.m_go.live) { Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!"); return null; }
			Coroutine co = new Coroutine { m_routine = routine, m_method = method };
			s_coroutines.Add(co);
			if (mb.m_coroutines == null) mb.m_coroutines = new List<Coroutine>();
			mb.m_coroutines.RemoveAll(c => c.m_done);
			mb.m_coroutines.Add(co);
			Run(co);
			return co;
		}
		static void Run(Coroutine co) {
			bool more = false;
			try { more = co.m_routine.MoveNext(); }
			catch (Exception e) { Report(e); }
			if (co.m_done) return;
			if (!more) {
				co.m_done = true;
				if (co.m_waiter != null && !co.m_waiter.m_done) Run(co.m_waiter);
				return;
			}
			object w = co.m_routine.Current;
			co.m_wait = w;
			co.m_frame = s_inFrame ? s_frame : -1;
			if (w is WaitForSeconds) co.m_until = s_time + ((WaitForSeconds)w).m_seconds;
			if (w is Coroutine) { if (((Coroutine)w).m_done) co.m_wait = null; else ((Coroutine)w).m_waiter = co; }
		}
		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which) {
			if (mb.m_coroutines == null) return;
			foreach (Coroutine co in mb.m_coroutines) if (which(co)) co.m_done = true;
			mb.m_coroutines.RemoveAll(co => co.m_done);
		}

		// ---- cloning and serialized fields ----
		static Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();

		static List<FieldInfo> Fields(Type type) {
			List<FieldInfo> r;
			if (s_fields.TryGetValue(type, out r)) return r;
			r = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialized(f.FieldType, true)) r.Add(f);
			return s_fields[type] = r;
		}
		static bool Serialized(Type t, bool allowList) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowList && t.GetArrayRank() == 1 && Serialized(t.GetElementType(), false);
			if (IsList(t)) return allowList && Serialized(t.GetGenericArguments()[0], false);
			if (t.Assembly == typeof(Object).Assembly) return t.IsValueType;
			return !t.IsGenericType && !t.IsAbstract && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
		}
		static object New(Type t) { return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static bool IsPlainClass(Type t) { return t.IsClass && t != typeof(string) && !t.IsArray && !IsList(t) && !typeof(Object).IsAssignableFrom(t); }

		// As after Unity's deserialization: serialized arrays, lists, strings and [Serializable] classes are never null.
		internal static void InitFields(object o, int depth) {
			foreach (FieldInfo f in Fields(o.GetType())) {
				Type t = f.FieldType;
				object v = f.GetValue(o);
				if (v == null) {
					if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (t == typeof(string)) v = "";
					else if (IsList(t) || (IsPlainClass(t) && depth < 7)) v = New(t);
					else continue;
					f.SetValue(o, v);
				}
				if (IsPlainClass(t) && !IsList(t) && depth < 7) InitFields(v, depth + 1);
			}
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth) {
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
		}
		static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth) {
			if (v == null || v is string || t.IsValueType) return v;
			Object o = v as Object;
			if ((object)o != null) { Object c; return map.TryGetValue(o, out c) ? c : o; }
			if (t.IsArray) {
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), t.GetElementType(), map, depth), i);
				return n;
			}
			if (IsList(t)) {
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(Copy(e, t.GetGenericArguments()[0], map, depth));
				return l;
			}
			if (depth >= 7) return null;
			object r = New(t);
			CopyFields(v, r, map, depth + 1);
			return r;
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion rotation) {
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is Component ? ((Component)original).m_go : original as GameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if (src == null) {
				Object copy = original.CloneRaw();
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject root = CloneTree(src, null, map);
			root.name = src.name + "(Clone)";
			root.transform.m_pos = position ?? src.transform.position;
			root.transform.m_rot = position.HasValue ? rotation : src.transform.rotation;
			foreach (KeyValuePair<Object, Object> p in map) {
				if (!(p.Key is Component) || p.Key is Transform) continue;
				CopyFields(p.Key, p.Value, map, 0);
				InitFields(p.Value, 0);
			}
			Refresh(root);
			return map[original];
		}
		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(src.name);
			go.m_active = src.m_active; go.layer = src.layer; go.isStatic = src.isStatic; go.tag = src.tag;
			Transform t = go.transform, st = src.transform;
			map[src] = go; map[st] = t;
			t.m_pos = st.m_pos; t.m_rot = st.m_rot; t.m_scale = st.m_scale;
			if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
			foreach (Component c in src.m_components) if (!(c is Transform) && !c.m_destroyed) map[c] = NewComponent(c.GetType(), go);
			foreach (Transform ch in st.m_children) if (!ch.m_go.m_destroyed) CloneTree(ch.m_go, t, map);
			return go;
		}
	}
}
