// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy, local and world position/rotation/scale).
// FindChild looks at direct children. On a placeholder a missing child is made as a new
// placeholder child: the first child sits where its parent is, every later one gets its own 100 x 100 cell of its
// layout root (the placeholder marked by the host, or a clone's root): cell k is column k % 8, row k / 8, 100 units
// apart (x to the right, rows downwards), so placeholder buttons (colliders 100 x 100) never overlap.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		internal Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		internal Vector3 lossyScale { get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return (object)m_Parent == null ? local : m_Parent.TransformPoint(local);
		}
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = (object)m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (local - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Translate(Vector3 translation) { m_LocalPosition += m_LocalRotation * translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulerAngles) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles); }

		// Setting the parent keeps the world position, rotation and scale (as in Unity).
		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform newParent, bool keepWorld)
		{
			if (ReferenceEquals(newParent, m_Parent)) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = EngineHost.IsActive(gameObject);
			if ((object)m_Parent != null) EngineHost.RemoveRef(m_Parent.m_Children, this);
			m_Parent = newParent;
			if ((object)newParent != null) newParent.m_Children.Add(this);
			if (keepWorld)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = (object)newParent == null ? Vector3.one : newParent.lossyScale;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			EngineHost.ActivationChanged(gameObject, wasActive);
		}

		// On a placeholder a missing index is filled with new placeholder children named "Child<i>".
		public Transform GetChild(int index)
		{
			while (index >= m_Children.Count && gameObject.m_Placeholder && !m_Destroyed)
				MakePlaceholderChild("Child" + m_Children.Count);
			return m_Children[index];
		}

		public Transform FindChild(string name)
		{
			foreach (Transform child in m_Children)
				if (child.name == name && !child.m_Destroyed) return child;
			if (gameObject.m_Placeholder && !m_Destroyed) return MakePlaceholderChild(name);
			return null;
		}

		Transform MakePlaceholderChild(string childName)
		{
			GameObject go = new GameObject(childName);
			go.m_Placeholder = true;
			Transform child = go.transform;
			bool first = m_Children.Count == 0;
			child.SetParent(this, false);
			if (!first)
			{
				Transform layoutRoot = this;
				while (!layoutRoot.gameObject.m_LayoutRoot && (object)layoutRoot.m_Parent != null) layoutRoot = layoutRoot.m_Parent;
				int k = ++layoutRoot.gameObject.m_LayoutCells;
				Vector3 cell = layoutRoot.TransformPoint(new Vector3(100f * (k % 8), -100f * (k / 8), 0f));
				Vector3 local = InverseTransformPoint(cell);
				child.m_LocalPosition = new Vector3(local.x, local.y, 0f);
			}
			return child;
		}

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		internal override void CopyFrom(Component source)
		{
			Transform s = (Transform)source;
			m_LocalPosition = s.m_LocalPosition;
			m_LocalRotation = s.m_LocalRotation;
			m_LocalScale = s.m_LocalScale;
		}
	}
}
