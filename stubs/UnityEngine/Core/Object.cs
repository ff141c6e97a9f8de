// Stand-in for Unity's UnityEngine.Object (not Unity's code): the base of every engine object.
// A destroyed Object compares equal to null and converts to false, as in Unity.
// Instantiate clones GameObject hierarchies (components copied field by field, references inside the
// copied hierarchy pointed at the copies); Destroy is carried out at the end of the frame (HostLoop).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInInspector = 2 }

	public class Object
	{
		static int s_NextId;
		int m_InstanceID = ++s_NextId;
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public HideFlags hideFlags { get; set; }
		public override int GetHashCode() { return m_InstanceID; }
		public override bool Equals(object other)
		{
			var o = other as Object;
			if (o == null && other != null && !(other is Object)) return false;
			return this == o;
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// Called when the object really goes (end of frame for Destroy, at once for DestroyImmediate).
		internal virtual void DestroyNow() { m_Destroyed = true; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			HostLoop.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub and any object is destroyed at once,
		/// unlike Unity, which refuses to destroy an asset with DestroyImmediate unless this
		/// argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go == null) return;
			SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
		}

		// ---- Instantiate ----
		public static Object Instantiate(Object original) { return CloneObject(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return CloneObject(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return CloneObject(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return CloneObject(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return CloneObject(original, parent, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)CloneObject(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)CloneObject(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)CloneObject(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)CloneObject(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)CloneObject(original, parent, true, position, rotation); }

		static Object CloneObject(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			if (srcGo == null)
			{
				var copy = ObjectCloner.Clone(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = GameObject.CloneHierarchy(srcGo, map);
			clone.name = srcGo.name + "(Clone)";
			// The clone is always parented keeping its local values, so instantiateInWorldSpace
			// and worldPositionStays have no effect here; in Unity a true value keeps the clone at
			// the original's world position instead.
			if (parent != null) clone.transform.SetParent(parent, false);
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			foreach (var pair in map)
				if (pair.Value is Component) RemapFields(pair.Value, map);
			clone.ActivateClone();
			if (original is Component) return map[original];
			return clone;
		}

		internal Object CloneShallow()
		{
			var c = (Object)MemberwiseClone();
			c.m_Destroyed = false;
			c.m_InstanceID = ++s_NextId; // the clone is another object
			return c;
		}

		static void RemapFields(Object target, Dictionary<Object, Object> map)
		{
			for (Type t = target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
					var array = f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()) ? f.GetValue(target) as Object[] : null;
					// An array of the copied hierarchy's objects (a script's list of its children) points at the copies.
					for (int i = 0; array != null && i < array.Length; i++)
						if (!ReferenceEquals(array[i], null) && map.TryGetValue(array[i], out var copy)) array[i] = copy;
					if (!typeof(Object).IsAssignableFrom(f.FieldType)) continue;
					var v = f.GetValue(target) as Object;
					Object to;
					if (!ReferenceEquals(v, null) && map.TryGetValue(v, out to)) f.SetValue(target, to);
				}
			}
		}

		// ---- Find ----
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		/// <summary>
		/// Only GameObjects that are active in the hierarchy, and the components on them, are
		/// searched; Unity also finds loaded ScriptableObject instances.
		/// </summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in HostLoop.EnumerateLiveObjects(type)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var o in HostLoop.EnumerateLiveObjects(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(HostLoop.EnumerateLiveObjects(type)).ToArray();
		}
	}
}
