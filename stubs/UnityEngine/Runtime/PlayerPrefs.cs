// Stand-in for Unity's PlayerPrefs (not Unity's code): kept in <persistentDataPath>/../PlayerPrefs.json
// (a JSON object of key -> "i:<int>", "f:<float>" or "s:<string>"), written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{

	public class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static readonly object s_Lock = new object();

		public static string FilePath { get { return Path.Combine(Application.DataRoot, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, string>();
					try
					{
						if (File.Exists(FilePath))
							s_Values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>();
					}
					catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
				}
				return s_Values;
			}
		}

		static void Set(string key, string value)
		{
			// Every change rewrites the file at once, while Unity writes prefs to disk only on
			// Save or when the application quits.
			lock (s_Lock) { Values[key] = value; Write(); }
		}
		static string Get(string key, char type)
		{
			lock (s_Lock)
			{
				string v;
				if (Values.TryGetValue(key, out v) && v.Length >= 2 && v[0] == type) return v.Substring(2);
				return null;
			}
		}
		static void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "s:" + (value ?? "")); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			var v = Get(key, 'i');
			int r;
			return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			var v = Get(key, 'f');
			float r;
			return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (s_Lock) { if (Values.Remove(key)) Write(); } }
		public static void DeleteAll() { lock (s_Lock) { Values.Clear(); Write(); } }
		public static void Save() { lock (s_Lock) Write(); }
	}
}
