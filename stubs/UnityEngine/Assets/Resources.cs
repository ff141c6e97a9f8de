// Stand-in for Unity's Resources (not Unity's code): assets are read from <data>/Resources
// (Application.DataRoot): a TextAsset from <path>.txt/.json/.bytes/.csv/.xml/.html, a texture from
// <path>.png/.jpg. A missing asset is given as a blank one: an empty TextAsset, a blank texture, a
// blank prefab GameObject (with the asked component when a component type is asked), a new
// ScriptableObject of the asked type. A ScriptableObject's fields are read from <path>.json when there is one
// (as JsonUtility reads them). Untyped Load gives what the file is, or a blank prefab.
// The copies of a blank prefab give the components and children asked of them (GameObject.GetComponent,
// Transform.Find), as the missing art's objects would have them. What a prefab must hold that nothing
// asks for (a collider a ray is to hit) is read from <path>.prefab beside it: a line a component,
// "Type name=value ..." (a value: a number, "x,y[,z]" for a vector, true/false, or text; for a mesh
// its vertex count, a blank mesh of that many vertices; for a material its shader's name), e.g.
// "BoxCollider center=0,0,0 size=3.16,0.2,3.16"; a line may first name a child (see AddDescribed), as a
// uGUI view's asset holds its buttons.
using System;
using System.Collections.Generic;
using System.IO;
using SystemObject = System.Object;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
	}

	public sealed class Resources
	{
		static readonly string[] s_TextExt = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
		static readonly string[] s_ImageExt = { ".png", ".jpg", ".jpeg" };
		static readonly string[] s_PrefabExt = { ".prefab" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static string Folder { get { return Path.Combine(Application.DataRoot, "Resources"); } }

		static string FindFile(string root, string path, string[] exts)
		{
			var baseName = Path.Combine(root, path.Replace('\\', '/'));
			foreach (var e in exts) if (File.Exists(baseName + e)) return baseName + e;
			return null;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && cached) return cached;
			var asset = Make(path, systemTypeInstance);
			s_Cache[key] = asset;
			return asset;
		}

		internal static Object Make(string path, Type type) { return Make(Folder, path, type); }
		internal static Object Make(string root, string path, Type type)
		{
			string name = Path.GetFileName(path ?? "");
			if (type == typeof(Object))
			{
				if (FindFile(root, path, s_TextExt) != null) type = typeof(TextAsset);
				else if (FindFile(root, path, s_ImageExt) != null) type = typeof(Texture2D);
				else type = typeof(GameObject);
			}
			Object asset;
			if (type == typeof(TextAsset))
			{
				var f = FindFile(root, path, s_TextExt);
				asset = f != null ? new TextAsset(File.ReadAllBytes(f)) : new TextAsset("");
			}
			else if (type == typeof(Texture2D) || type == typeof(Texture))
			{
				var t = new Texture2D(2, 2);
				var f = FindFile(root, path, s_ImageExt);
				if (f != null) t.LoadImage(File.ReadAllBytes(f));
				asset = t;
			}
			else if (type == typeof(Sprite))
			{
				var t = (Texture2D)Make(root, path, typeof(Texture2D));
				asset = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
			}
			else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var go = BlankPrefab(name);
				var described = FindFile(root, path, s_PrefabExt);
				if (described != null) AddDescribed(root, go, File.ReadAllLines(described));
				asset = type == typeof(GameObject) ? (Object)go : go.GetComponent(type) ?? go.AddComponent(type);
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
			{
				asset = ScriptableObject.CreateInstance(type);
				var f = FindFile(root, path, new[] { ".json" });
				if (f != null) JsonUtility.FromJsonOverwrite(File.ReadAllText(f), asset);
			}
			else if (type == typeof(Shader)) asset = Shader.Find(path);
			else if (type == typeof(Material)) asset = new Material(Shader.Find(path));
			else if (type == typeof(AudioClip)) asset = new AudioClip();
			else if (type == typeof(Font)) asset = new Font(name);
			else if (type == typeof(Mesh)) asset = new Mesh();
			else if (type == typeof(RuntimeAnimatorController)) asset = new RuntimeAnimatorController();
			else
			{
				try { asset = (Object)Activator.CreateInstance(type, true); }
				catch (Exception) { asset = null; }
			}
			if (asset != null) asset.name = name;
			return asset;
		}

		// The components a .prefab file lists, with their values, put on the prefab. A line whose first
		// word names no component type names a child (a path, made blank; "inactive" after it leaves it
		// inactive) and may go on with a component for that child. A serialized field may be set as a
		// property is; a GameObject[] value lists child paths, a GameObject value names a prefab beside it,
		// an array of a [Serializable] class lists its items' names.
		static void AddDescribed(string root, GameObject go, string[] lines)
		{
			foreach (var line in lines)
			{
				var parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
				var target = go;
				if (FindType(parts[0]) == null)
				{
					target = DescribedChild(go, parts[0]);
					if (parts.Length > 1 && parts[1] == "inactive") target.SetActive(false);
					parts = parts.Length > 1 && parts[1] != "inactive" ? parts[1..] : new string[0];
					if (parts.Length == 0) continue;
				}
				Type type = FindType(parts[0]);
				if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("prefab: no component type " + parts[0]);
				var c = target.GetComponent(type) ?? target.AddComponent(type);
				for (int i = 1; i < parts.Length; i++)
				{
					int eq = parts[i].IndexOf('=');
					var prop = type.GetProperty(parts[i].Substring(0, eq));
					var field = prop == null ? type.GetField(parts[i].Substring(0, eq), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) : null;
					var valueType = prop != null ? prop.PropertyType : field.FieldType;
					var text = parts[i].Substring(eq + 1);
					var inv = System.Globalization.CultureInfo.InvariantCulture;
					var n = Array.ConvertAll(text.Split(','), x => { float f; return float.TryParse(x, System.Globalization.NumberStyles.Float, inv, out f) ? f : float.NaN; });
					object value;
					if (valueType == typeof(Vector3)) value = new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
					else if (valueType == typeof(Vector2)) value = new Vector2(n[0], n[1]);
					else if (valueType == typeof(string)) value = text;
					else if (valueType == typeof(Mesh)) value = new Mesh { vertices = new Vector3[(int)n[0]] };
					else if (valueType == typeof(Material)) value = new Material(Shader.Find(text));
					else if (valueType == typeof(GameObject[])) value = Array.ConvertAll(text.Split(','), x => DescribedChild(go, x));
					else if (valueType == typeof(GameObject)) value = Make(root, text, typeof(GameObject));
					else if (valueType.IsArray && valueType.GetElementType().IsSerializable && !valueType.GetElementType().IsPrimitive && valueType.GetElementType() != typeof(string))
					{
						// Items of a [Serializable] class, given by their names (their other fields left at their defaults).
						var names = text.Split(',');
						var items = Array.CreateInstance(valueType.GetElementType(), names.Length);
						for (int k = 0; k < names.Length; k++)
						{
							var item = Activator.CreateInstance(valueType.GetElementType());
							valueType.GetElementType().GetField("name").SetValue(item, names[k]);
							items.SetValue(item, k);
						}
						value = items;
					}
					else value = Convert.ChangeType(text, valueType, inv);
					if (prop != null) prop.SetValue(c, value); else field.SetValue(c, value);
				}
			}
		}

		static Type FindType(string name)
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				var type = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (type != null) return type;
			}
			return null;
		}

		// The prefab's child at that path, made blank (as a prefab's part) where missing.
		static GameObject DescribedChild(GameObject go, string path)
		{
			var t = go.transform;
			foreach (var part in path.Split('/'))
			{
				var next = t.Find(part);
				if (next == null)
				{
					bool prev = HostLoop.CreatingAssets;
					HostLoop.CreatingAssets = true;
					try { next = new GameObject(part) { m_Blank = true }.transform; }
					finally { HostLoop.CreatingAssets = prev; }
					next.SetParent(t, false);
				}
				t = next;
			}
			return t.gameObject;
		}

		// A prefab: an asset GameObject, not in any scene, copied into the scene by Instantiate.
		internal static GameObject BlankPrefab(string name)
		{
			bool prev = HostLoop.CreatingAssets;
			HostLoop.CreatingAssets = true;
			try { return new GameObject(name) { m_Blank = true }; }
			finally { HostLoop.CreatingAssets = prev; }
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var r = new ResourceRequest { m_Asset = Load(path, type) };
			r.Finish();
			return r;
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var list = new List<T>();
			var dir = Path.Combine(Folder, path);
			if (Directory.Exists(dir))
				foreach (var f in Directory.GetFiles(dir))
				{
					var rel = Path.Combine(path, Path.GetFileNameWithoutExtension(f));
					var a = Load(rel, typeof(T)) as T;
					if (a != null) list.Add(a);
				}
			return list.ToArray();
		}
		public static Object[] LoadAll(string path) { return LoadAll<Object>(path); }
		public static T GetBuiltinResource<T>(string path) where T : Object { return (T)GetBuiltinResource(typeof(T), path); }
		public static Object GetBuiltinResource(Type type, string path) { return Make(path, type); }
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Finish();
			return op;
		}
	}

	public struct Hash128 : IEquatable<Hash128>
	{
		readonly ulong m_U0, m_U1;
		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { m_U0 = ((ulong)u32_1 << 32) | u32_0; m_U1 = ((ulong)u32_3 << 32) | u32_2; }
		Hash128(ulong a, ulong b) { m_U0 = a; m_U1 = b; }
		public bool isValid { get { return m_U0 != 0 || m_U1 != 0; } }
		public static Hash128 Parse(string hashString)
		{
			hashString = (hashString ?? "").PadRight(32, '0');
			ulong a = 0, b = 0;
			for (int i = 0; i < 16; i++) a |= (ulong)Hex(hashString[i]) << (i * 4 ^ 4);
			for (int i = 0; i < 16; i++) b |= (ulong)Hex(hashString[16 + i]) << (i * 4 ^ 4);
			return new Hash128(a, b);
		}
		static int Hex(char c) { return c >= '0' && c <= '9' ? c - '0' : (c >= 'a' && c <= 'f' ? c - 'a' + 10 : (c >= 'A' && c <= 'F' ? c - 'A' + 10 : 0)); }
		public override string ToString()
		{
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < 16; i++) sb.Append("0123456789abcdef"[(int)((m_U0 >> (i * 4 ^ 4)) & 0xF)]);
			for (int i = 0; i < 16; i++) sb.Append("0123456789abcdef"[(int)((m_U1 >> (i * 4 ^ 4)) & 0xF)]);
			return sb.ToString();
		}
		public bool Equals(Hash128 o) { return m_U0 == o.m_U0 && m_U1 == o.m_U1; }
		public override bool Equals(SystemObject o) { return o is Hash128 && Equals((Hash128)o); }
		public override int GetHashCode() { return m_U0.GetHashCode() ^ m_U1.GetHashCode(); }
		public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
	}
}
