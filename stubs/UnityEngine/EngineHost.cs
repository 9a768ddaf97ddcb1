// Stand-in for the Unity engine (UnityEngine): EngineHost is not Unity's API. It is the engine's side that the
// host (host/, tests) drives: frames, scenes, input, application events, placeholders; and the engine's own
// bookkeeping (objects, life cycle messages, coroutines, Instantiate, Destroy).
//
// A frame (Frame()): input of the frame; scenes loaded asynchronously last frame are built and their operations
// done, WWWs end (with an error); Start of every new enabled behaviour; Update; coroutines; animation, sound and
// particle clocks; LateUpdate; the Destroys of the frame; then Time advances by deltaTime. A frame lasts
// 1 / Application.targetFrameRate once the game sets one (1/30 s before). While the application is paused a frame
// runs nothing.
// Messages (Awake, OnEnable, Start, Update, ...) are looked up by name on the runtime type and its bases, public or
// not. An exception thrown by a message or a coroutine is written to stderr (as Unity logs it and goes on).
// Reset is never called as a message.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameStep { get { return Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f; } }

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Component> s_Ticking = new List<Component>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Object> s_PendingDestroy = new List<Object>();
		static readonly HashSet<Object> s_Dying = new HashSet<Object>(ReferenceEqualityComparer.Instance);
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, AsyncOperation>> s_PendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		internal static readonly List<WWW> s_PendingWww = new List<WWW>();
		internal static readonly List<string> s_OpenedUrls = new List<string>();
		internal static bool s_QuitRequested;
		static bool s_Paused;
		static Touch[] s_NextTouches = new Touch[0];
		static readonly HashSet<KeyCode> s_NextKeys = new HashSet<KeyCode>();

		// ---- the host-facing API ----

		// Destroys all objects, forgets coroutines, scenes, input and records; time = 0; reseeds Random.
		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && (object)go.transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Ticking.Clear();
			s_Coroutines.Clear();
			s_PendingDestroy.Clear();
			s_Dying.Clear();
			s_Scenes.Clear();
			s_PendingLoads.Clear();
			s_PendingWww.Clear();
			s_OpenedUrls.Clear();
			s_QuitRequested = false;
			s_Paused = false;
			Application.targetFrameRate = 0;
			s_NextTouches = new Touch[0];
			s_NextKeys.Clear();
			Input.Reset();
			Time.Reset();
			Random.seed = Random.FixedSeed;
			Application.persistentDataPath = persistentDataPath;
		}

		// Application.LoadLevelAdditiveAsync(name) runs build on the next frame.
		public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

		public static void Frame()
		{
			if (s_Paused) return;
			Time.s_FrameCount++;
			Input.s_Touches = s_NextTouches;
			s_NextTouches = new Touch[0];
			Input.s_Keys.Clear();
			Input.s_Keys.UnionWith(s_NextKeys);
			s_NextKeys.Clear();
			if (Input.s_Touches.Length > 0) Input.s_MousePosition = Input.s_Touches[0].position;

			RunPendingLoads();
			foreach (WWW www in s_PendingWww) www.m_Done = true;
			s_PendingWww.Clear();

			RunStarts();
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && !mb.m_Destroyed && mb.enabled && IsActive(mb.gameObject)) Send(mb, "Update");
			StepCoroutines();
			float dt = Time.deltaTime;
			foreach (Component c in s_Ticking.ToArray())
				if (!c.m_Destroyed && IsActive(c.gameObject)) c.Tick(dt);
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && !mb.m_Destroyed && mb.enabled && IsActive(mb.gameObject)) Send(mb, "LateUpdate");
			RunDestroys();

			Input.s_Touches = new Touch[0];
			Input.s_Keys.Clear();
			Time.s_Time += dt;
			s_Objects.RemoveAll(o => o.m_Destroyed);
			s_Behaviours.RemoveAll(o => o.m_Destroyed);
			s_Ticking.RemoveAll(o => o.m_Destroyed);
		}

		public static void SetTouches(params Touch[] touches) { s_NextTouches = (Touch[])touches.Clone(); }
		public static void PressKey(KeyCode key) { s_NextKeys.Add(key); }

		public static void SetApplicationPause(bool paused)
		{
			s_Paused = paused;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && IsActive(mb.gameObject)) Send(mb, "OnApplicationPause", paused);
		}
		/// <summary>
		/// Only OnApplicationQuit is sent, and every object stays alive; Unity, when quitting, goes
		/// on to send OnDisable and OnDestroy to its objects.
		/// </summary>
		public static void QuitApplication()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && IsActive(mb.gameObject)) Send(mb, "OnApplicationQuit");
		}

		public static bool QuitRequested { get { return s_QuitRequested; } }
		public static List<string> OpenedUrls { get { return s_OpenedUrls; } }

		// go, its children now and the children made under it, and clones of them are placeholders.
		public static void MarkPlaceholder(GameObject go)
		{
			go.m_LayoutRoot = true;
			MarkPlaceholderTree(go);
		}
		static void MarkPlaceholderTree(GameObject go)
		{
			go.m_Placeholder = true;
			foreach (Transform child in go.transform.m_Children) MarkPlaceholderTree(child.gameObject);
		}

		// Every live (not destroyed, not prefab) GameObject, active or not, in creation order.
		public static IEnumerable<GameObject> LiveObjects()
		{
			List<GameObject> live = new List<GameObject>();
			foreach (GameObject go in s_Objects)
				if (!go.m_Destroyed && !InPrefab(go)) live.Add(go);
			return live;
		}

		// ---- extras for the host (not in Unity) ----

		// go and everything under it become a prefab (an asset): no messages, not in LiveObjects or GameObject.Find;
		// Instantiate(go) makes live clones. Mark it before adding components so that they are not awoken.
		public static void MarkPrefab(GameObject go)
		{
			bool wasActive = IsActive(go);
			go.m_Prefab = true;
			ActivationChanged(go, wasActive);
		}

		// ---- engine internals ----

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static bool InPrefab(GameObject go)
		{
			for (Transform t = go.transform; (object)t != null; t = t.m_Parent)
				if (t.m_GameObject.m_Prefab) return true;
			return false;
		}

		// Active in the scene: messages go to its components.
		internal static bool IsActive(GameObject go)
		{
			if (go == null) return false;
			for (Transform t = go.transform; (object)t != null; t = t.m_Parent)
			{
				GameObject g = t.m_GameObject;
				if (!g.m_ActiveSelf || g.m_Prefab) return false;
			}
			return true;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform)) return go.transform;
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
				throw new ArgumentException("AddComponent: " + type.FullName + " can't be added");
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			RegisterComponent(c);
			if (IsActive(go)) Awaken(c);
			return c;
		}

		static void RegisterComponent(Component c)
		{
			if (c is MonoBehaviour) s_Behaviours.Add((MonoBehaviour)c);
			if (c is Animation || c is AudioSource || c is ParticleSystem) s_Ticking.Add(c);
		}

		static void Awaken(Component c)
		{
			c.m_Awoken = true;
			Send(c, "Awake");
			Behaviour b = c as Behaviour;
			if (b != null && !c.m_Destroyed && b.enabled && IsActive(c.gameObject)) Send(c, "OnEnable");
		}

		// go's active state in the scene may have changed (SetActive, a new parent, MarkPrefab).
		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			bool now = IsActive(go);
			if (now == wasActive) return;
			if (now) Activate(go); else Deactivate(go);
		}

		static void Activate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed || !IsActive(go)) continue;
				if (!c.m_Awoken) Awaken(c);
				else if (c is Behaviour && ((Behaviour)c).enabled) Send(c, "OnEnable");
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf && IsActive(child.m_GameObject)) Activate(child.m_GameObject);
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed) continue;
				if (c.m_Awoken && c is Behaviour && ((Behaviour)c).enabled) Send(c, "OnDisable");
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

		// The method of that name with that many parameters on the type or its bases, public or not.
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			MethodInfo found;
			if (s_Methods.TryGetValue((type, name, parameters), out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters && !m.ContainsGenericParameters) { found = m; break; }
			s_Methods[(type, name, parameters)] = found;
			return found;
		}

		internal static void Send(Component c, string method) { Send(c, method, null); }

		// Sends a message to a MonoBehaviour: a method with the value as its one parameter (or with none),
		// or, without a value, a method with no parameters.
		internal static void Send(Component c, string method, object value)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.m_Destroyed || method == "Reset") return;
			Type type = c.GetType();
			MethodInfo m = null;
			object[] args = null;
			if (value != null && (m = FindMethod(type, method, 1)) != null) args = new object[] { value };
			else m = FindMethod(type, method, 0);
			if (m == null) return;
			object result = null;
			try { result = m.Invoke(c, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
			// Any message that returns an IEnumerator runs as a coroutine here, Update and Awake
			// included; Unity runs Start this way but refuses Update and Awake as coroutines.
			if (result is IEnumerator) StartCoroutine(mb, (IEnumerator)result);
		}

		static void Report(Exception e) { Debug.LogException(e); }

		static void RunStarts()
		{
			for (int round = 0; round < 100; round++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (mb.m_Started || !mb.m_Awoken || mb.m_Destroyed || !mb.enabled || !IsActive(mb.gameObject)) continue;
					mb.m_Started = true;
					any = true;
					Send(mb, "Start");
				}
				if (!any) break;
			}
		}

		// ---- scenes ----

		internal static AsyncOperation LoadSceneAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			s_PendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		static void RunPendingLoads()
		{
			KeyValuePair<string, AsyncOperation>[] loads = s_PendingLoads.ToArray();
			s_PendingLoads.Clear();
			foreach (KeyValuePair<string, AsyncOperation> load in loads)
			{
				Action build;
				if (s_Scenes.TryGetValue(load.Key, out build))
				{
					try { build(); }
					catch (Exception e) { Report(e); }
				}
				else Debug.LogError("Level '" + load.Key + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				load.Value.m_Done = true;
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner.m_Destroyed || !IsActive(owner.gameObject))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_LastFrame = Time.s_FrameCount;
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Coroutines)
				if (ReferenceEquals(co.m_Owner, owner)) co.m_Done = true;
		}

		// Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once.
		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); co.m_Done = true; return; }
				if (co.m_Done) return;
				if (!more) { co.m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.m_Stack.Push((IEnumerator)y); continue; }
				co.m_Wait = y;
				if (y is WaitForSeconds) co.m_ResumeAt = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			object w = co.m_Wait;
			if (w is WaitForSeconds) return Time.s_Time + 1e-6 >= co.m_ResumeAt;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (w is AsyncOperation) return ((AsyncOperation)w).m_Done;
			if (w is WWW) return ((WWW)w).m_Done;
			return true;
		}

		// Coroutines waiting for one that has just ended go on at once (in the same frame).
		static void ResumeWaiters(Coroutine ended)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done || !ReferenceEquals(co.m_Wait, ended)) continue;
				if (co.m_Owner.m_Destroyed || !IsActive(co.m_Owner.gameObject)) { co.m_Done = true; continue; }
				co.m_LastFrame = Time.s_FrameCount;
				Step(co);
				if (co.m_Done) ResumeWaiters(co);
			}
		}

		static void StepCoroutines()
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed || !IsActive(co.m_Owner.gameObject)) { co.m_Done = true; continue; }
				if (co.m_LastFrame == Time.s_FrameCount || !Ready(co)) continue;
				co.m_LastFrame = Time.s_FrameCount;
				Step(co);
				if (co.m_Done) ResumeWaiters(co);
			}
			s_Coroutines.RemoveAll(co => co.m_Done);
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object obj)
		{
			if (obj == null) return;
			s_PendingDestroy.Add(obj);
		}

		static void RunDestroys()
		{
			for (int round = 0; round < 100 && s_PendingDestroy.Count > 0; round++)
			{
				Object[] batch = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null || s_Dying.Contains(obj)) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			s_Dying.Add(obj);
			try
			{
				if (go != null)
				{
					List<GameObject> tree = new List<GameObject>();
					CollectTree(go, tree);
					foreach (GameObject g in tree)
						foreach (Component c in g.m_Components.ToArray())
							if (!c.m_Destroyed && c.m_Awoken && c is Behaviour && ((Behaviour)c).enabled && IsActive(g)) Send(c, "OnDisable");
					foreach (GameObject g in tree)
						foreach (Component c in g.m_Components.ToArray())
							if (!c.m_Destroyed && c.m_Awoken) Send(c, "OnDestroy");
					Transform parent = go.transform.m_Parent;
					if ((object)parent != null) RemoveRef(parent.m_Children, go.transform);
					foreach (GameObject g in tree)
					{
						foreach (Component c in g.m_Components)
						{
							if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
							c.m_Destroyed = true;
						}
						g.m_Destroyed = true;
					}
				}
				else if (comp != null)
				{
					if (comp.m_Awoken && comp is Behaviour && ((Behaviour)comp).enabled && IsActive(comp.gameObject)) Send(comp, "OnDisable");
					if (comp.m_Awoken) Send(comp, "OnDestroy");
					if (comp is MonoBehaviour) StopCoroutines((MonoBehaviour)comp);
					RemoveRef(comp.gameObject.m_Components, comp);
					comp.m_Destroyed = true;
				}
				else obj.m_Destroyed = true;
			}
			finally { s_Dying.Remove(obj); }
		}

		// Removes by reference (List.Remove uses Equals, by which all destroyed objects are equal).
		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0) list.RemoveAt(i);
		}

		static void CollectTree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.m_Children) CollectTree(child.m_GameObject, tree);
		}

		// ---- Instantiate ----

		// Clones the hierarchy with its components. Own fields are copied by Unity's rule: public fields of
		// serializable types; a reference into the cloned hierarchy points at the clone's counterpart,
		// arrays and lists are copied with their elements remapped, [Serializable] classes are copied deep.
		// The stand-ins' own fields (tk2d, PoolManager, ...) are all copied.
		internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
			// Any other Object, such as a Material or a ScriptableObject, throws
			// NotSupportedException here, whereas Unity's Instantiate copies it.
			if (srcRoot == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(srcRoot, null, map, pairs);

			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				p.Value.CopyFrom(p.Key);
				CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
			}

			Transform rt = root.transform, st = srcRoot.transform;
			rt.localPosition = placed ? position : st.position;
			rt.localRotation = placed ? rotation : st.rotation;
			root.name = srcRoot.name + "(Clone)";
			root.m_LayoutRoot = true;
			Transform layout = st;
			while (!layout.gameObject.m_LayoutRoot && (object)layout.m_Parent != null) layout = layout.m_Parent;
			root.m_LayoutCells = layout.gameObject.m_LayoutCells;

			if (IsActive(root)) Activate(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name);
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.m_Placeholder = src.m_Placeholder;
			map[src] = dst;
			map[src.transform] = dst.transform;
			pairs.Add(new KeyValuePair<Component, Component>(src.transform, dst.transform));
			if (parent != null)
			{
				dst.transform.m_Parent = parent.transform;
				parent.transform.m_Children.Add(dst.transform);
			}
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = dst;
				dst.m_Components.Add(copy);
				RegisterComponent(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.transform.m_Children)
				if (!child.m_Destroyed) CloneTree(child.m_GameObject, dst, map, pairs);
			return dst;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly s_StubAssembly = typeof(Object).Assembly;

		static FieldInfo[] CopiedFields(Type type)
		{
			FieldInfo[] fields;
			if (s_Fields.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t.Namespace != "UnityEngine"; t = t.BaseType)
			{
				bool standIn = t.Assembly == s_StubAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !standIn) continue;
					if (standIn) { if (!f.IsInitOnly) list.Add(f); continue; }
					// Only public fields of user types are copied here. A private field marked
					// [SerializeField] keeps whatever the clone's constructor gave it, and a
					// public field marked [NonSerialized] is copied; Unity copies the first and
					// skips the second.
					if (!f.IsPublic) continue;
					if (!Serializable(f.FieldType, true)) continue;
					list.Add(f);
				}
			}
			fields = list.ToArray();
			s_Fields[type] = fields;
			return fields;
		}

		static bool Serializable(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return allowCollection && Serializable(t.GetGenericArguments()[0], false);
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(t);
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in CopiedFields(type))
				f.SetValue(dst, Convert(f.GetValue(src), map, depth));
		}

		static object Convert(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			Type t = value.GetType();
			// Structs are returned as they are, so an Object reference held in a [Serializable]
			// struct still points into the original hierarchy; Unity remaps such references to the
			// clone's counterparts, as it does for plain fields.
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || value is string) return value;
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				Array a = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Convert(a.GetValue(i), map, depth), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(Convert(item, map, depth));
				return copy;
			}
			if (depth < 7 && t.IsClass && t.Assembly != s_StubAssembly && t.IsDefined(typeof(SerializableAttribute), false) && Serializable(t, false))
			{
				object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true)
					: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(value, copy, t, map, depth + 1);
				return copy;
			}
			return value;
		}
	}
}
