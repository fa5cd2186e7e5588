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
		public float radius = 0.5f;
		public override Bounds bounds {
			get {
				// The sphere is placed at the transform's position, because this stub has no
				// center offset, unlike Unity's SphereCollider, which has one. The diameter is
				// scaled by the largest absolute axis scale.
				Vector3 s = transform.lossyScale;
				float d = radius * 2 * Mathf.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.position, new Vector3(d, d, d));
			}
		}
	}

	public enum RigidbodyConstraints { FreezeAll = 126 }
	/// <summary>
	/// These settings are only stored. Nothing in this stub moves a body or applies gravity, unlike
	/// Unity's physics.
	/// </summary>
	public class Rigidbody : Component {
		public bool useGravity = true, isKinematic;
		public RigidbodyConstraints constraints;
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Font : Object { }
	public class Material : Object {
		public Texture mainTexture;
		public Material(string name) { this.name = name; }
		public Material(Material source) { name = source.name; mainTexture = source.mainTexture; }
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
		[SerializeField] Mesh m_mesh;
		public Mesh mesh { get { return m_mesh ?? (m_mesh = new Mesh()); } }
	}

	public class Projector : Behaviour {
		public float orthographicSize = 10;
	}

	public class ParticleSystem : Component {
		public bool enableEmission = true;
	}

	public class Camera : Behaviour { }

	public enum WrapMode { Default = 0, Loop = 2 }

	public class AnimationClip : Object {
		public float length = 1;
		public float frameRate = 30;
		public WrapMode wrapMode;
	}

	public sealed class AnimationState {
		internal string name;
		internal float time;
		internal bool enabled;
		public AnimationClip clip;
		public float normalizedTime { get { return clip.length > 0 ? time / clip.length : 1; } }
	}

	// Plays clips for their length in scaled time; a looping clip's time keeps growing, as in Unity.
	public class Animation : Behaviour {
		// The default clip, which Play() plays; set in the inspector (by the host).
		[SerializeField] AnimationClip m_clip = null;
		[SerializeField] List<AnimationClip> m_clips = new List<AnimationClip>();
		[SerializeField] List<string> m_names = new List<string>();
		List<AnimationState> m_states;

		public void AddClip(AnimationClip clip, string newName) {
			m_clips.Add(clip); m_names.Add(newName);
			if (m_states != null) m_states.Add(new AnimationState { name = newName, clip = clip });
		}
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
		public void Rewind() { foreach (AnimationState s in States()) s.time = 0; }

		/// <summary>
		/// Only each playing state's clock moves here. No curve is sampled, so a playing clip never
		/// changes any object, unlike in Unity.
		/// </summary>
		internal void Advance(float dt) {
			foreach (AnimationState s in States()) {
				if (!s.enabled) continue;
				s.time += dt;
				if (s.clip.wrapMode != WrapMode.Loop && s.time >= s.clip.length) { s.enabled = false; s.time = 0; }
			}
		}
	}
}
