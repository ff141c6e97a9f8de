// Stand-in for Unity's GameObject (not Unity's code): a named, tagged node holding components and a
// Transform. AddComponent runs Awake and OnEnable at once when the object is active (HostLoop runs
// Start on the next frame); SetActive runs OnEnable/OnDisable down the hierarchy.
// Objects made while Resources builds an asset are assets (prefabs): they take no part in the loop
// until Instantiate copies them into the scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		Transform m_Transform;
		bool m_ActiveSelf = true;
		internal int m_SceneHandle;
		internal bool m_IsAsset;
		// A blank placeholder (art is missing): the copies of a blank prefab, and the children made for
		// them, give the component asked of them (GetComponent adds a missing concrete component)
		// and the child asked of them (Transform.Find makes a missing blank child).
		internal bool m_Blank;
		string m_Tag = "Untagged";

		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) { Init(name, HostLoop.CreatingAssets, null); }
		public GameObject(string name, params Type[] components)
		{
			Init(name, HostLoop.CreatingAssets, null);
			foreach (var t in components) AddComponent(t);
		}
		GameObject(string name, bool asset, Transform transform) { Init(name, asset, transform); }

		void Init(string name, bool asset, Transform transform)
		{
			this.name = name;
			m_IsAsset = asset;
			m_Transform = transform ?? new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!asset) m_SceneHandle = SceneManager.HandleForNewObject();
			HostLoop.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		public Scene scene
		{
			get
			{
				var root = m_Transform.root.gameObject;
				return SceneManager.SceneFromHandle(root.m_SceneHandle);
			}
		}

		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool activeInHierarchy
		{
			get
			{
				for (var t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			m_ActiveSelf = value;
			HostLoop.SyncHierarchy(this);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return m_Transform;
			if (componentType == typeof(RectTransform))
			{
				if (m_Transform is RectTransform) return m_Transform;
				var rt = new RectTransform();
				ReplaceTransform(rt);
				return rt;
			}
			foreach (var req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				var r = (RequireComponent)req;
				foreach (var rtype in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (rtype != null && GetComponent(rtype) == null) AddComponent(rtype);
			}
			// DisallowMultipleComponent is not checked, so a second copy of such a type is still
			// added. Unity refuses it.
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			if (c is MonoBehaviour) FillSerializedLists(c);
			m_Components.Add(c);
			HostLoop.OnComponentAdded(c);
			return c;
		}

		// Unity's serializer never leaves a script's serialized list null (public or [SerializeField]
		// List<T> fields): an empty one is there before Awake.
		static void FillSerializedLists(Component c)
		{
			for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !f.FieldType.IsGenericType || f.FieldType.GetGenericTypeDefinition() != typeof(List<>)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (f.GetValue(c) == null) f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
		}

		void ReplaceTransform(Transform rt)
		{
			var old = m_Transform;
			rt.m_GameObject = this;
			rt.CopyFrom(old);
			int i = m_Components.IndexOf(old);
			m_Components[i] = rt;
			m_Transform = rt;
			old.m_Destroyed = true;
		}

		internal void RemoveComponentNow(Component c)
		{
			m_Components.Remove(c);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		Component FindOwn(Type type)
		{
			foreach (var c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(Type type)
		{
			var found = FindOwn(type);
			if (found != null) return found;
			if (m_Blank && !m_IsAsset && !m_Destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
			{
				var added = AddComponent(type);
				// The missing art's effect is taken as a one-shot of 1 s (Unity's new-component default loops for 5 s).
				var ps = added as ParticleSystem;
				if (ps != null) { ps.m_Settings.loop = false; ps.m_Settings.duration = 1f; }
				return added;
			}
			return null;
		}
		/// <summary>The first component of that class or of a class derived from it ("MonoBehaviour" gives a script).</summary>
		public Component GetComponent(string type)
		{
			foreach (var c in m_Components)
			{
				if (c.m_Destroyed) continue;
				for (var t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
					if (t.Name == type || t.FullName == type) return c;
			}
			return null;
		}
		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			CollectOwn(typeof(T), list);
			return list.ToArray();
		}
		public void GetComponents<T>(List<T> results) { results.Clear(); CollectOwn(typeof(T), results); }
		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			CollectOwn(type, list);
			return list.ToArray();
		}
		void CollectOwn<T>(Type type, List<T> list)
		{
			foreach (var c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add((T)(object)c);
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			var c = FindOwn(type);
			if (c != null) return c;
			foreach (var child in m_Transform.m_Children.ToArray())
			{
				var r = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if (r != null) return r;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			CollectChildren(typeof(T), includeInactive, list);
			return list.ToArray();
		}
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); CollectChildren(typeof(T), includeInactive, results); }
		public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); CollectChildren(typeof(T), false, results); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			CollectChildren(type, includeInactive, list);
			return list.ToArray();
		}
		internal void CollectChildren<T>(Type type, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			CollectOwn(type, list);
			foreach (var child in m_Transform.m_Children.ToArray())
				child.m_GameObject.CollectChildren(type, includeInactive, list);
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (var t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				var c = t.m_GameObject.FindOwn(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = m_Transform; t != null; t = t.m_Parent)
				if (includeInactive || t.m_GameObject.activeInHierarchy) t.m_GameObject.CollectOwn(typeof(T), list);
			return list.ToArray();
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var c in m_Components.ToArray())
				if (c is MonoBehaviour && HostLoop.InvokeMessage(c, methodName, value)) any = true;
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The options argument is ignored and every call passes DontRequireReceiver, so a
			// message with no receiver logs nothing. Unity logs an error under RequireReceiver.
			for (var t = m_Transform; t != null; t = t.m_Parent) t.m_GameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// Every level sends with DontRequireReceiver, and options only travels down to the
			// children, so it never takes effect. Unity logs an error under RequireReceiver when
			// no receiver exists.
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (var child in m_Transform.m_Children.ToArray()) child.m_GameObject.BroadcastMessage(methodName, parameter, options);
		}

		// ---- lookups ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') >= 0)
			{
				bool rooted = name[0] == '/';
				string path = rooted ? name.Substring(1) : name;
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (var go in HostLoop.LiveGameObjects())
				{
					if (!go.activeInHierarchy || go.name != first) continue;
					if (rooted && go.m_Transform.m_Parent != null) continue;
					if (slash < 0) return go;
					var t = go.m_Transform.Find(path.Substring(slash + 1));
					if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			foreach (var go in HostLoop.LiveGameObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		/// <summary>
		/// Tags are not checked against any tag list: an undefined tag simply matches nothing and
		/// gives null. Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (var go in HostLoop.LiveGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var go in HostLoop.LiveGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		// ---- destruction and cloning ----
		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			foreach (var child in m_Transform.m_Children.ToArray()) child.m_GameObject.DestroyNow();
			foreach (var c in m_Components.ToArray())
				if (!(c is Transform)) HostLoop.DestroyComponent(c);
			if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
			m_Transform.m_Parent = null;
			m_Transform.m_Destroyed = true;
			m_Destroyed = true;
			HostLoop.Unregister(this);
		}

		// Copies this object and its children (not yet active in the loop: ActivateClone runs their Awake).
		internal static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
		{
			var tr = (Transform)src.m_Transform.CloneShallow();
			tr.m_Children = new List<Transform>();
			tr.m_Parent = null;
			var go = new GameObject(src.name, false, tr);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Tag = src.m_Tag;
			go.layer = src.layer;
			go.m_Pending = true;
			go.m_Blank = src.m_Blank;
			map[src] = go;
			map[src.m_Transform] = tr;
			foreach (var c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var cc = ObjectCloner.CloneComponent(c);
				cc.m_GameObject = go;
				go.m_Components.Add(cc);
				map[c] = cc;
			}
			foreach (var child in src.m_Transform.m_Children)
			{
				var cg = CloneHierarchy(child.m_GameObject, map);
				cg.m_Transform.m_Parent = tr;
				tr.m_Children.Add(cg.m_Transform);
			}
			return go;
		}

		internal bool m_Pending;

		internal void ActivateClone()
		{
			var all = new List<GameObject>();
			CollectTree(all);
			foreach (var g in all) g.m_Pending = false;
			foreach (var g in all)
				foreach (var c in g.m_Components)
					if (!(c is Transform)) HostLoop.RegisterComponent(c);
			HostLoop.SyncHierarchy(this);
		}
		void CollectTree(List<GameObject> all)
		{
			all.Add(this);
			foreach (var child in m_Transform.m_Children) child.m_GameObject.CollectTree(all);
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
