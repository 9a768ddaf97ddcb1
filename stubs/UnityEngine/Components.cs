// Stand-in for the Unity engine (UnityEngine): the engine's components (Camera, colliders, renderers, Animation,
// audio, particles, GUIText) and assets (Material, Texture, AudioClip). Nothing is drawn or heard: they keep state.
//
// Camera: tk2d-style orthographic camera, one world unit per screen pixel, screen (0,0) at the camera's position
//   (the bottom-left of the screen), looking along +z; rays start 1000 units in front of the camera (the near clip plane).
// BoxCollider: default size 100 x 100 x 100 (a placeholder button's size); bounds follow the object's world
//   position and scale (lossyScale); a disabled collider (or one on an inactive object) has empty bounds.
// Animation: every clip name exists and lasts 0.5 s (AnimationState.length) unless it loops; Play() plays "Default".
// AudioClip: every clip lasts 1 s. ParticleSystem: a Play lasts 1 s.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		const float NearClipPlane = -1000f;

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Ray(new Vector3(p.x + position.x, p.y + position.y, p.z + NearClipPlane), Vector3.forward);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			return new Vector3(position.x - p.x, position.y - p.y, position.z - p.z);
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public abstract Bounds bounds { get; }

		internal override void CopyFrom(Component source) { enabled = ((Collider)source).enabled; }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(100f, 100f, 100f);

		// A disabled collider, or one on an inactive object, has empty bounds (size 0 at the origin, never hit).
		public override Bounds bounds
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		internal override void CopyFrom(Component source)
		{
			base.CopyFrom(source);
			size = ((BoxCollider)source).size;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;

		internal override void CopyFrom(Component source) { enabled = ((Renderer)source).enabled; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public sealed class GUIText : Behaviour
	{
		public string text = "";
		Material m_Material;

		public Material material { get { if (m_Material == null) m_Material = new Material(); return m_Material; } }

		internal override void CopyFrom(Component source) { base.CopyFrom(source); text = ((GUIText)source).text; }
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public sealed class AnimationState
	{
		internal bool m_Playing;

		public float length { get { return 0.5f; } }
		public float time { get; set; }
		public float speed { get; set; }

		internal AnimationState() { speed = 1f; }
	}

	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
		public WrapMode wrapMode = WrapMode.Default;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!m_States.TryGetValue(name, out s)) { s = new AnimationState(); m_States[name] = s; }
				return s;
			}
		}

		public bool isPlaying { get { foreach (AnimationState s in m_States.Values) if (s.m_Playing) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s; return m_States.TryGetValue(name, out s) && s.m_Playing; }

		// Plays the default clip (named "Default").
		public bool Play() { return Play("Default"); }

		// Plays the named clip from its start (or goes on if it is already playing); stops the others.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			foreach (AnimationState s in m_States.Values) if (s != state) { s.m_Playing = false; s.time = 0f; }
			if (!state.m_Playing) state.time = 0f;
			state.m_Playing = true;
			return true;
		}

		public void Stop() { foreach (AnimationState s in m_States.Values) { s.m_Playing = false; s.time = 0f; } }
		public void Rewind() { foreach (AnimationState s in m_States.Values) s.time = 0f; }

		internal override void Tick(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in m_States.Values)
			{
				if (!s.m_Playing) continue;
				s.time += dt * s.speed;
				if (wrapMode == WrapMode.Loop) continue;
				if (s.time >= s.length) { s.m_Playing = false; s.time = 0f; }
			}
		}

		internal override void CopyFrom(Component source) { base.CopyFrom(source); wrapMode = ((Animation)source).wrapMode; }
	}

	public class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		bool m_Playing;
		float m_Left;

		public bool isPlaying { get { return m_Playing; } }

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			m_Playing = true;
			m_Left = delay + (clip == null ? 0f : 1f);
		}
		public void Stop() { m_Playing = false; }

		internal override void Tick(float dt)
		{
			if (!m_Playing || loop) return;
			m_Left -= dt;
			if (m_Left <= 0f) m_Playing = false;
		}

		internal override void CopyFrom(Component source)
		{
			base.CopyFrom(source);
			AudioSource s = (AudioSource)source;
			clip = s.clip; volume = s.volume; loop = s.loop;
		}
	}

	public sealed class ParticleSystem : Component
	{
		const float Duration = 1f;
		bool m_Playing;
		float m_Time;

		public bool isStopped { get { return !m_Playing; } }

		public void Play() { m_Playing = true; m_Time = 0f; }

		internal override void Tick(float dt)
		{
			if (!m_Playing) return;
			m_Time += dt;
			if (m_Time >= Duration) m_Playing = false;
		}
	}
}
