// Stand-in for the Unity engine (not rebuilt): built-in components and assets (colliders, renderers, animation, textures...), data only.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public abstract class Collider : Component {
		[SerializeField] bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger;
		public abstract Bounds bounds { get; }
		// World bounds of a local box, turned and scaled with the transform.
		internal Bounds World(Vector3 center, Vector3 size) {
			Transform t = transform;
			Vector3 e = Vector3.Scale(size * 0.5f, t.lossyScale);
			Quaternion r = t.rotation;
			Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
			Vector3 we = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Bounds(t.TransformPoint(center), we * 2);
		}
	}
	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return World(center, size); } }
	}
	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				float d = radius * 2 * Mathf.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
			}
		}
	}

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
	public class Rigidbody : Component {
		public bool useGravity = true, isKinematic;
		public RigidbodyConstraints constraints;
		public Vector3 velocity;
	}

	public class Texture : Object {
		public int width, height;
	}
	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class Font : Object {
		public Font() { }
		public Font(string name) { this.name = name; }
	}
	public class Material : Object {
		public Texture mainTexture;
		public Color color = Color.white;
		public Material(string name) { this.name = name; }
		public Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; }
	}

	public class Renderer : Component {
		[SerializeField] bool m_enabled = true;
		[SerializeField] Material m_material = new Material("Default-Diffuse");
		[SerializeField] bool m_ownMaterial;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool receiveShadows = true, castShadows = true;
		public Material sharedMaterial { get { return m_material; } set { m_material = value; m_ownMaterial = false; } }
		// As in Unity, the first use gives this renderer its own copy of the shared material.
		public Material material {
			get { if (!m_ownMaterial) { m_material = new Material(m_material); m_material.name += " (Instance)"; m_ownMaterial = true; } return m_material; }
			set { m_material = value; m_ownMaterial = true; }
		}
	}

	public class Mesh : Object {
		public Bounds bounds;
	}
	public class MeshFilter : Component {
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}

	public class Projector : Behaviour {
		public float orthographicSize = 10;
	}

	public class ParticleSystem : Component {
		public bool enableEmission = true;
	}

	public class Camera : Behaviour { }

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object {
		public float length = 1;
		public float frameRate = 30;
		public WrapMode wrapMode;
	}

	public sealed class AnimationState {
		public string name;
		public AnimationClip clip;
		public float time, speed = 1;
		public bool enabled;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return clip.length > 0 ? time / clip.length : 1; } set { time = value * clip.length; } }
	}

	// Plays clips for their length in scaled time; a looping clip's time keeps growing, as in Unity.
	public class Animation : Behaviour {
		[SerializeField] AnimationClip m_clip;
		[SerializeField] List<AnimationClip> m_clips = new List<AnimationClip>();
		[SerializeField] List<string> m_names = new List<string>();
		List<AnimationState> m_states;

		public AnimationClip clip { get { return m_clip; } set { m_clip = value; if (value != null && GetClip(value.name) == null) AddClip(value, value.name); } }
		public void AddClip(AnimationClip clip, string newName) {
			m_clips.Add(clip); m_names.Add(newName);
			if (m_states != null) m_states.Add(new AnimationState { name = newName, clip = clip });
		}
		public AnimationClip GetClip(string name) { int i = m_names.IndexOf(name); return i < 0 ? null : m_clips[i]; }
		List<AnimationState> States() {
			if (m_states == null) {
				m_states = new List<AnimationState>();
				for (int i = 0; i < m_clips.Count; i++) m_states.Add(new AnimationState { name = m_names[i], clip = m_clips[i] });
			}
			return m_states;
		}
		public AnimationState this[string name] { get { return States().Find(s => s.name == name); } }
		public bool isPlaying { get { return States().Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public bool Play() { return m_clip != null && Play(m_clip.name); }
		public bool Play(string name) {
			AnimationState st = this[name];
			if (st == null) { Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!"); return false; }
			foreach (AnimationState s in States()) if (s != st) { s.enabled = false; s.time = 0; }
			st.enabled = true;
			return true;
		}
		public void Stop() { foreach (AnimationState s in States()) { s.enabled = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in States()) s.time = 0; }

		internal void Advance(float dt) {
			foreach (AnimationState s in States()) {
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				WrapMode w = s.clip.wrapMode;
				if (w == WrapMode.ClampForever) s.time = Math.Min(s.time, s.length);
				else if (w != WrapMode.Loop && w != WrapMode.PingPong && s.time >= s.length) { s.enabled = false; s.time = 0; }
			}
		}
	}
}
