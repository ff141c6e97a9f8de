// Stand-in for Unity's SceneManager and Scene (not Unity's code). The host registers each scene by
// name with a builder that creates its GameObjects:
//   SceneManager.RegisterScene("Title", () => { var go = new GameObject("Main"); go.AddComponent<X>(); });
// The build index of a scene is its registration order. LoadScene and LoadSceneAsync load at the next
// frame (HostLoop.RunFrame): a Single load destroys the objects of every loaded scene but those kept
// by DontDestroyOnLoad, then runs the builder with new GameObjects going into the new scene; their
// Awake and OnEnable run once the builder is done, as when Unity reads a scene file.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }

		public int handle { get { return m_Handle; } }
		internal SceneManager.SceneData Data { get { return SceneManager.DataOf(m_Handle); } }
		public bool IsValid() { return Data != null; }
		public string name { get { var d = Data; return d == null ? null : d.name; } }
		/// <summary>
		/// The path is built from a fixed folder and the name; Unity gives the scene asset's real
		/// path.
		/// </summary>
		public string path { get { var d = Data; return d == null ? "" : "Assets/Scenes/" + d.name + ".unity"; } }
		public GameObject[] GetRootGameObjects()
		{
			var list = new List<GameObject>();
			GetRootGameObjects(list);
			return list.ToArray();
		}
		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			foreach (var go in HostLoop.LiveGameObjects())
				if (go.transform.parent == null && go.m_SceneHandle == m_Handle) rootGameObjects.Add(go);
		}
		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
		public override bool Equals(object o) { return o is Scene && ((Scene)o).m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
	}

	public class SceneManager
	{
		internal class SceneData { public int handle; public string name; public bool loaded; }
		class PendingLoad { public string name; public LoadSceneMode mode; public AsyncOperation op; public bool unload; }

		static readonly List<string> s_Order = new List<string>();
		static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
		static int s_NextHandle = 1;
		static SceneData s_Active;
		static SceneData s_Building;
		const int DontDestroyHandle = -1;
		static readonly SceneData s_DontDestroy = new SceneData { handle = DontDestroyHandle, name = "DontDestroyOnLoad", loaded = true };

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		// ---- host API ----
		public static void RegisterScene(string name, Action build)
		{
			if (!s_Builders.ContainsKey(name)) s_Order.Add(name);
			s_Builders[name] = build;
		}
		public static bool IsRegistered(string name) { return name != null && s_Builders.ContainsKey(name); }
		internal static int BuildIndexOf(string name) { return s_Order.IndexOf(name); }

		internal static SceneData DataOf(int handle)
		{
			if (handle == DontDestroyHandle) return s_DontDestroy;
			foreach (var d in s_Loaded) if (d.handle == handle) return d;
			return null;
		}
		internal static Scene SceneFromHandle(int handle) { return new Scene(handle); }

		static SceneData ActiveData
		{
			get
			{
				if (s_Active == null)
				{
					s_Active = new SceneData { handle = s_NextHandle++, name = "Untitled", loaded = true };
					s_Loaded.Add(s_Active);
				}
				return s_Active;
			}
		}
		internal static int HandleForNewObject() { return (s_Building ?? ActiveData).handle; }
		internal static void MoveToDontDestroyOnLoad(GameObject root) { root.m_SceneHandle = DontDestroyHandle; }
		public static Scene GetSceneByName(string name)
		{
			foreach (var d in s_Loaded) if (d.name == name) return new Scene(d.handle);
			return new Scene(0);
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode, false); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, mode, false); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }
		/// <summary>
		/// Unity refuses to unload the last loaded scene and logs an error; here that request is
		/// queued like any other.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			if (!GetSceneByName(sceneName).IsValid()) return null;
			return Queue(sceneName, LoadSceneMode.Additive, true);
		}
		public static AsyncOperation UnloadSceneAsync(Scene scene) { return scene.IsValid() ? UnloadSceneAsync(scene.name) : null; }
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(NameOf(sceneBuildIndex)); }

		static string NameOf(int index) { return index >= 0 && index < s_Order.Count ? s_Order[index] : "#" + index; }

		static AsyncOperation Queue(string name, LoadSceneMode mode, bool unload)
		{
			if (!unload && !IsRegistered(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings (not registered with SceneManager.RegisterScene).");
				return null;
			}
			var op = new AsyncOperation();
			s_Pending.Add(new PendingLoad { name = name, mode = mode, op = op, unload = unload });
			return op;
		}

		// Called by HostLoop at the start of a frame.
		internal static void ProcessPendingLoads()
		{
			while (s_Pending.Count > 0)
			{
				var p = s_Pending[0];
				if (!p.unload && !p.op.allowSceneActivation) { p.op.m_Progress = 0.9f; return; }
				s_Pending.RemoveAt(0);
				if (p.unload) Unload(p.name);
				else Load(p.name, p.mode);
				p.op.Finish();
			}
		}

		static void Unload(string name)
		{
			var d = DataOf(GetSceneByName(name).handle);
			if (d == null) return;
			foreach (var root in new Scene(d.handle).GetRootGameObjects()) root.DestroyNow();
			d.loaded = false;
			s_Loaded.Remove(d);
			if (s_Active == d) s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
			var h = sceneUnloaded;
			if (h != null) h(new Scene(d.handle));
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (var d in s_Loaded.ToArray()) Unload(d.name);
			var data = new SceneData { handle = s_NextHandle++, name = name, loaded = true };
			s_Loaded.Add(data);
			var old = s_Active;
			if (mode == LoadSceneMode.Single || s_Active == null) s_Active = data;
			var prev = s_Building;
			s_Building = data;
			HostLoop.BeginSceneBuild();
			try { s_Builders[name](); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_Building = prev; }
			HostLoop.EndSceneBuild();
			Time.MarkLevelLoaded();
			var scene = new Scene(data.handle);
			var loaded = sceneLoaded;
			if (loaded != null) loaded(scene, mode);
			if (s_Active == data)
			{
				var changed = activeSceneChanged;
				if (changed != null) changed(old == null ? new Scene(0) : new Scene(old.handle), scene);
			}
		}
	}
}
