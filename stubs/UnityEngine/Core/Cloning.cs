// Part of the Unity stand-in (not Unity's code): how Instantiate copies an object. A script of the
// game (MonoBehaviour or ScriptableObject not of this assembly) is made anew, its field initializers
// and constructor run, and then its serialized fields (public or [SerializeField], of types Unity
// serializes) are copied, lists and [Serializable] classes as copies, as Unity does. An engine
// component of this stand-in is copied whole, its collections copied and its events left without
// listeners.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static bool IsScript(Type t) { return t.Assembly != typeof(Object).Assembly; }

		public static Object Clone(Object original)
		{
			var t = original.GetType();
			Object copy;
			if (original is Material) copy = new Material((Material)original);
			else if (IsScript(t) && (original is MonoBehaviour || original is ScriptableObject))
			{
				copy = (Object)Activator.CreateInstance(t, true);
				CopySerialized(original, copy, t);
				copy.name = original.name;
				copy.hideFlags = original.hideFlags;
				var b = original as Behaviour;
				if (b != null) ((Behaviour)copy).enabled = b.enabled;
			}
			else
			{
				copy = original.CloneShallow();
				CopyMutable(copy);
			}
			return copy;
		}

		// A component copy for GameObject.CloneHierarchy (its gameObject is set by the caller).
		public static Component CloneComponent(Component c)
		{
			var copy = (Component)Clone(c);
			copy.ResetForClone();
			return copy;
		}

		static void CopySerialized(object from, object to, Type type)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!Serializable(f.FieldType)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from)));
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Arrays or Lists of arrays or Lists pass here, unlike Unity, which does not serialize
			// nested collections.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsValueType && t.Namespace == "UnityEngine") return true;
			if (typeof(UnityEventBase).IsAssignableFrom(t)) return true;
			return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !(t.IsGenericType);
		}

		static object CopyValue(object v)
		{
			// Null stays null here, while Unity fills a null field of a [Serializable] class type
			// with a new instance.
			if (v == null || v is string || v is Object || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			var t = v.GetType();
			if (t.IsArray)
			{
				var a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i)), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) l.Add(CopyValue(e));
				return l;
			}
			// A UnityEvent comes back new and empty here, unlike Unity, which copies its
			// persistent listeners.
			if (v is UnityEventBase) return Activator.CreateInstance(t, true);
			if (t.IsValueType) return v;
			// Non-serialized fields of a [Serializable] class are copied too, where Unity writes
			// only serialized fields into a fresh instance.
			var copy = s_MemberwiseClone.Invoke(v, null);
			for (var b = t; b != null && b != typeof(object); b = b.BaseType)
				foreach (var f in b.GetFields(Fields))
					if (!f.IsLiteral && !f.FieldType.IsValueType) f.SetValue(copy, CopyValue(f.GetValue(copy)));
			return copy;
		}

		// Engine objects: collections and setting holders copied, events emptied.
		static void CopyMutable(object o)
		{
			for (var t = o.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsLiteral || f.FieldType.IsValueType || f.FieldType == typeof(string)) continue;
					if (f.Name == "m_GameObject" || f.Name == "m_Parent" || f.Name == "m_Children") continue;
					var v = f.GetValue(o);
					if (v == null || v is Object || v is Delegate) continue;
					if (v is UnityEventBase) { f.SetValue(o, Activator.CreateInstance(v.GetType(), true)); continue; }
					if (v is Array) { f.SetValue(o, ((Array)v).Clone()); continue; }
					var vt = v.GetType();
					if (v is IEnumerable)
					{
						var ctor = vt.GetConstructor(new[] { typeof(IEnumerable<>).MakeGenericType(vt.IsGenericType ? (vt.GetGenericArguments().Length == 1 ? vt.GetGenericArguments()[0] : typeof(KeyValuePair<,>).MakeGenericType(vt.GetGenericArguments())) : typeof(object)) });
						if (ctor == null && vt.IsGenericType && vt.GetGenericArguments().Length == 2)
							ctor = vt.GetConstructor(new[] { typeof(IDictionary<,>).MakeGenericType(vt.GetGenericArguments()) });
						if (ctor != null) f.SetValue(o, ctor.Invoke(new[] { v }));
						continue;
					}
					if (vt.Assembly == typeof(Object).Assembly)
					{
						var copy = s_MemberwiseClone.Invoke(v, null);
						CopyMutable(copy);
						f.SetValue(o, copy);
					}
				}
		}
	}
}
