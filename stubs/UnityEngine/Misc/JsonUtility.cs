// Stand-in for Unity's JsonUtility (not Unity's code): JSON to and from the fields Unity would
// serialize: public instance fields and those marked [SerializeField], of primitive, string, enum
// (as a number), array, List<T> and [Serializable] class or struct types (Unity's math structs too).
// ISerializationCallbackReceiver is called around the work; other fields (DateTime, dictionaries,
// properties) are left out, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			// The stub builds types derived from Object, such as MonoBehaviour or
			// ScriptableObject, through Activator. Unity's FromJson refuses them and asks for
			// FromJsonOverwrite instead.
			object target = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
			// Malformed text throws System.Text.Json's JsonException here. Unity reports a JSON
			// parse error as an ArgumentException.
			using (var doc = JsonDocument.Parse(json)) target = ReadInto(doc.RootElement, target);
			return target;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
			using (var doc = JsonDocument.Parse(json)) ReadInto(doc.RootElement, objectToOverwrite);
		}

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			var stack = new List<Type>();
			for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType) && b != typeof(Object) && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject); b = b.BaseType) stack.Insert(0, b);
			foreach (var b in stack)
				foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!IsSerializable(f.FieldType)) continue;
					yield return f;
				}
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType()) && !t.GetElementType().IsArray;
			// A List of lists or of arrays, and an array of lists, pass this check and are written
			// and read here. Unity skips such nested collections unless they are wrapped in a
			// serializable class.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
			return t.IsSerializable && !t.IsGenericType && !typeof(IEnumerable).IsAssignableFrom(t) && t != typeof(DateTime) && t != typeof(decimal);
		}

		static void WriteObject(Utf8JsonWriter w, object obj)
		{
			var cb = obj as ISerializationCallbackReceiver;
			if (cb != null) cb.OnBeforeSerialize();
			w.WriteStartObject();
			foreach (var f in Fields(obj.GetType()))
			{
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(obj), f.FieldType);
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t)
		{
			if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
			if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
			if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			if (t == typeof(float)) { w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
			if (t == typeof(double)) { w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
			if (t == typeof(char)) { w.WriteNumberValue((int)(char)v); return; }
			if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
			if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (var e in (IEnumerable)v) WriteValue(w, e, et);
				w.WriteEndArray();
				return;
			}
			if (v == null) v = Activator.CreateInstance(t, true);
			WriteObject(w, v);
		}

		static object ReadInto(JsonElement e, object target)
		{
			if (e.ValueKind != JsonValueKind.Object) return target;
			foreach (var f in Fields(target.GetType()))
			{
				JsonElement v;
				if (!e.TryGetProperty(f.Name, out v)) continue;
				try { f.SetValue(target, ReadValue(v, f.FieldType, f.GetValue(target))); }
				catch (Exception) { }
			}
			var cb = target as ISerializationCallbackReceiver;
			if (cb != null) cb.OnAfterDeserialize();
			return target;
		}

		static object ReadValue(JsonElement v, Type t, object existing)
		{
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
			if (t.IsEnum) return Enum.ToObject(t, v.ValueKind == JsonValueKind.Number ? v.GetInt64() : 0L);
			if (t.IsPrimitive) return Convert.ChangeType(v.ValueKind == JsonValueKind.Number ? v.GetDouble() : 0d, t, CultureInfo.InvariantCulture);
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
				if (v.ValueKind == JsonValueKind.Array)
					foreach (var item in v.EnumerateArray()) list.Add(ReadValue(item, et, null));
				if (!t.IsArray) return list;
				var arr = Array.CreateInstance(et, list.Count);
				list.CopyTo(arr, 0);
				return arr;
			}
			var target = existing ?? Activator.CreateInstance(t, true);
			return ReadInto(v, target);
		}
	}
}
