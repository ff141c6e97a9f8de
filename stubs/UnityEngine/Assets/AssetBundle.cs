// Stand-in for Unity's AssetBundle, AssetBundleRequest and AssetBundleManifest (not Unity's code).
// Unity's bundle format is not read: a bundle stands for a folder <data>/AssetBundles/<bundle name>,
// and its assets are read from there as Resources reads its folder (a missing asset is blank; a bundle
// with no files gives one blank asset of the type asked for all of its assets).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{

	public class AssetBundleRequest : ResourceRequest
	{
		internal Object[] m_All = new Object[0];
		public Object[] allAssets { get { return m_All; } }
	}

	public class AssetBundle : Object
	{
		static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

		public static string Folder { get { return Path.Combine(Application.DataRoot, "AssetBundles"); } }
		string Root { get { return Path.Combine(Folder, name); } }
		// The bytes the bundle came from (a downloaded manifest bundle lists the bundles, see AssetBundleManifest).
		byte[] m_Data;

		internal static AssetBundle FromBytes(byte[] data, string source)
		{
			string n = source ?? "";
			int q = n.IndexOf('?');
			if (q >= 0) n = n.Substring(0, q);
			var b = new AssetBundle { name = Path.GetFileName(n), m_Data = data };
			s_Loaded.Add(b);
			return b;
		}

		public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? FromBytes(File.ReadAllBytes(path), path) : null; }
		public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path); }
		public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) { return LoadFromFile(path); }

		public bool Contains(string name) { return true; }
		public string[] GetAllAssetNames()
		{
			var list = new List<string>();
			if (Directory.Exists(Root)) foreach (var f in Directory.GetFiles(Root)) list.Add(Path.GetFileNameWithoutExtension(f).ToLowerInvariant());
			return list.ToArray();
		}

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			if (type == typeof(AssetBundleManifest)) return new AssetBundleManifest { name = name, m_Listed = m_Data };
			return Resources.Make(Root, Path.GetFileNameWithoutExtension(name ?? ""), type);
		}
		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			var a = LoadAsset(name, type);
			var r = new AssetBundleRequest { m_Asset = a, m_All = new[] { a } };
			r.Finish();
			return r;
		}
		public Object[] LoadAssetWithSubAssets(string name, Type type) { return new[] { LoadAsset(name, type) }; }
		public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name, Type type) { return LoadAssetAsync(name, type); }
		public AssetBundleRequest LoadAssetWithSubAssetsAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
		public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
		public T[] LoadAllAssets<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var a in LoadAllAssets(typeof(T))) { var t = a as T; if (t != null) list.Add(t); }
			return list.ToArray();
		}
		public Object[] LoadAllAssets(Type type)
		{
			var list = new List<Object>();
			var names = GetAllAssetNames();
			// The bundle's art is missing: it holds one blank asset, named after the bundle.
			if (names.Length == 0) names = new[] { Path.GetFileNameWithoutExtension(name ?? "") };
			foreach (var n in names) { var a = LoadAsset(n, type); if (a != null) list.Add(a); }
			return list.ToArray();
		}
		public AssetBundleRequest LoadAllAssetsAsync() { return LoadAllAssetsAsync(typeof(Object)); }
		public AssetBundleRequest LoadAllAssetsAsync<T>() { return LoadAllAssetsAsync(typeof(T)); }
		public AssetBundleRequest LoadAllAssetsAsync(Type type)
		{
			var all = LoadAllAssets(type);
			var r = new AssetBundleRequest { m_Asset = all.Length > 0 ? all[0] : null, m_All = all };
			r.Finish();
			return r;
		}
		public void Unload(bool unloadAllLoadedObjects) { s_Loaded.Remove(this); }
	}

	// The list of bundles and their dependencies, a line a bundle: "name [hash] [dependency ...]"; read
	// from <data>/AssetBundles/manifest.txt when it exists, and from the text of the manifest bundle it
	// was loaded from (as a server hands it out), else empty.
	public class AssetBundleManifest : Object
	{
		class Entry { public string hash = ""; public string[] deps = new string[0]; }
		internal byte[] m_Listed;
		Dictionary<string, Entry> m_Entries;
		Dictionary<string, Entry> Entries
		{
			get
			{
				if (m_Entries == null)
				{
					m_Entries = new Dictionary<string, Entry>();
					var f = Path.Combine(AssetBundle.Folder, "manifest.txt");
					var lines = new List<string>();
					if (File.Exists(f)) lines.AddRange(File.ReadAllLines(f));
					if (m_Listed != null && m_Listed.Length > 0) lines.AddRange(System.Text.Encoding.UTF8.GetString(m_Listed).Split('\n'));
					foreach (var line in lines)
					{
						var parts = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
						if (parts.Length == 0) continue;
						var e = new Entry();
						if (parts.Length > 1) e.hash = parts[1];
						if (parts.Length > 2) { e.deps = new string[parts.Length - 2]; Array.Copy(parts, 2, e.deps, 0, e.deps.Length); }
						m_Entries[parts[0]] = e;
					}
				}
				return m_Entries;
			}
		}
		public string[] GetAllAssetBundles() { return new List<string>(Entries.Keys).ToArray(); }
		public string[] GetAllAssetBundlesWithVariant() { return new string[0]; }
		public string[] GetAllDependencies(string assetBundleName) { Entry e; return Entries.TryGetValue(assetBundleName, out e) ? e.deps : new string[0]; }
		public Hash128 GetAssetBundleHash(string assetBundleName) { Entry e; return Entries.TryGetValue(assetBundleName, out e) ? Hash128.Parse(e.hash) : new Hash128(); }
	}
}
