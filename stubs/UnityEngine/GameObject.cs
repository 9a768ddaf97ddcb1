// Stand-in for the Unity engine (UnityEngine): GameObject.
// GetComponent matches subclasses. On a placeholder (EngineHost.MarkPlaceholder) GetComponent<T>() of a missing
// concrete T adds a T (a missing Collider adds a BoxCollider).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Placeholder;
		internal bool m_Prefab;
		internal int m_LayoutCells;          // placeholder layout: cells handed out under this layout root
		internal bool m_LayoutRoot;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			SetName(name);
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			EngineHost.Register(this);
		}

		public Transform transform { get { return m_Transform; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = EngineHost.IsActive(this);
			m_ActiveSelf = value;
			EngineHost.ActivationChanged(this, before);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.LiveObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return EngineHost.AddComponent(this, componentType); }

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		internal Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			// Unlike Unity, whose GetComponent never adds a component and gives null when none
			// matches, this stub adds a new one to a placeholder that is not destroyed.
			if (m_Placeholder && !m_Destroyed)
			{
				if (type == typeof(Collider)) type = typeof(BoxCollider);
				if (!type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type))
					return AddComponent(type);
			}
			return null;
		}
		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) found.Add((T)c);
			return found.ToArray();
		}
		// The active ones.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> found) where T : Component
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.m_Components)
				if (c is T && !c.m_Destroyed) found.Add((T)c);
			foreach (Transform child in go.m_Transform.m_Children)
				Collect(child.m_GameObject, found);
		}

		// Calls the method of that name (with no parameters) on every MonoBehaviour of the object.
		internal void SendMessage(string methodName)
		{
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed) EngineHost.Send(c, methodName);
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}
}
