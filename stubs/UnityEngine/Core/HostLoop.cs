// Stand-in for Unity's player loop (not Unity's code). The host (player/, tests) drives it:
//
//   UnityEngine.HostLoop.RunFrame();            // one frame of 1/targetFrameRate (or 1/60) seconds
//   UnityEngine.HostLoop.RunFrame(0.1f);        // one frame of the given length
//   UnityEngine.HostLoop.QuitRequested          // true once Application.Quit was called
//   UnityEngine.HostLoop.FrameUpdate += action  // called each frame after Update (stand-ins' tweens)
//   UnityEngine.Input.SimulateTouch(pos, TouchPhase.Ended)  // a touch that the next frame sees
//   UnityEngine.SceneManagement.SceneManager.RegisterScene("Title", () => { new GameObject(...)... });
//
// A frame: Time advances; scenes asked for are loaded; Start runs for behaviours enabled since the
// last frame (an IEnumerator Start runs as a coroutine); Update; coroutines waiting on null,
// WaitForSeconds, CustomYieldInstruction, AsyncOperation, WWW or another Coroutine resume; Invoke
// timers; FrameUpdate; LateUpdate; WaitForEndOfFrame coroutines; then the objects given to Destroy go
// (OnDisable, OnDestroy). Everything runs on the thread that calls RunFrame; HTTP finishes on other
// threads and is picked up by polling.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class HostLoop
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		// Guards the lists above: code on other threads (sockets, workers) may make objects too.
		static readonly object s_Lock = new object();
		static T[] Snap<T>(List<T> list) { lock (s_Lock) return list.ToArray(); }
		static bool Contains<T>(List<T> list, T item) { lock (s_Lock) return list.Contains(item); }
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float repeat; }

		internal static bool CreatingAssets;
		static bool s_EndOfFrame;

		public static bool QuitRequested { get; internal set; }
		public static event Action FrameUpdate;

		public static void RunFrame()
		{
			int fps = Application.targetFrameRate;
			RunFrame(fps > 0 ? 1f / fps : 1f / 60f);
		}

		// The loop's thread: the one that runs the frames (before the first frame, any thread).
		static int s_LoopThread;
		internal static bool OnLoopThread { get { return s_LoopThread == 0 || s_LoopThread == System.Threading.Thread.CurrentThread.ManagedThreadId; } }

		public static void RunFrame(float deltaTime)
		{
			s_LoopThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
			Time.Advance(deltaTime);
			Application.FlushOtherThreadLogs();
			Input.BeginFrame();
			SceneManagement.SceneManager.ProcessPendingLoads();

			foreach (var mb in Snap(s_Behaviours))
			{
				if (mb.m_Destroyed || !mb.m_EnabledState || mb.m_Started) continue;
				mb.m_Started = true;
				var r = Call(mb, "Start", null) as IEnumerator;
				if (r != null && !mb.m_Destroyed) StartCoroutine(mb, r, "Start");
			}
			// FixedUpdate is called exactly once per frame, whatever the frame's length, whereas
			// Unity calls it once for each elapsed Time.fixedDeltaTime step, which can be zero or
			// several times in one frame.
			CallAll("FixedUpdate");
			CallAll("Update");
			ResumeCoroutines();
			RunInvokes();
			var frame = FrameUpdate;
			if (frame != null)
			{
				try { frame(); } catch (Exception e) { Debug.LogException(e); }
			}
			CallAll("LateUpdate");
			s_EndOfFrame = true;
			try { ResumeCoroutines(); } finally { s_EndOfFrame = false; }
			lock (s_Lock) s_Coroutines.RemoveAll(c => c.m_Done);
			ProcessDestroyQueue();
			Input.EndFrame();
		}

		static void CallAll(string message)
		{
			foreach (var mb in Snap(s_Behaviours))
				if (!mb.m_Destroyed && mb.m_EnabledState && mb.m_Started) Call(mb, message, null);
		}

		// ---- messages ----
		internal static MethodInfo FindMethod(Type type, string name)
		{
			lock (s_Methods)
			{
				Dictionary<string, MethodInfo> byName;
				if (!s_Methods.TryGetValue(type, out byName)) { byName = new Dictionary<string, MethodInfo>(); s_Methods[type] = byName; }
				MethodInfo found;
				if (byName.TryGetValue(name, out found)) return found;
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
				{
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
						if (found == null || m.GetParameters().Length == 0) found = m;
					}
					if (found != null) break;
				}
				byName[name] = found;
				return found;
			}
		}

		static object Call(object target, string message, object arg)
		{
			var m = FindMethod(target.GetType(), message);
			if (m == null) return null;
			try
			{
				var ps = m.GetParameters();
				if (ps.Length == 0) return m.Invoke(target, null);
				if (arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
				return m.Invoke(target, new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static bool InvokeMessage(object target, string message, object arg)
		{
			if (FindMethod(target.GetType(), message) == null) return false;
			Call(target, message, arg);
			return true;
		}

		// Calls a message (OnApplicationPause, OnApplicationQuit, ...) on every live behaviour.
		public static void Broadcast(string message, object arg = null)
		{
			foreach (var mb in Snap(s_Behaviours))
				if (!mb.m_Destroyed && mb.m_Awoken) Call(mb, message, arg);
		}

		// ---- objects ----
		internal static void Register(GameObject go) { if (!go.m_IsAsset) lock (s_Lock) s_Objects.Add(go); }
		internal static void Unregister(GameObject go) { lock (s_Lock) s_Objects.Remove(go); }

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (var go in Snap(s_Objects))
				if (!go.m_Destroyed && !go.m_Pending) yield return go;
		}

		internal static IEnumerable<Object> EnumerateLiveObjects(Type type)
		{
			foreach (var go in LiveGameObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (var c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void OnComponentAdded(Component c)
		{
			if (c.m_GameObject.m_Pending) return;
			RegisterComponent(c);
		}

		internal static void RegisterComponent(Component c)
		{
			var b = c as Behaviour;
			if (b == null || c.m_GameObject.m_IsAsset || b.m_Registered) return;
			b.m_Registered = true;
			var mb = b as MonoBehaviour;
			if (mb != null) lock (s_Lock) s_Behaviours.Add(mb);
			if (s_Deferred != null) { s_Deferred.Add(b); return; }
			SyncBehaviour(b);
		}

		// While a scene is built its behaviours wait: Awake and OnEnable run once all its objects are
		// made, as when Unity loads a scene file.
		static List<Behaviour> s_Deferred;
		static HashSet<Behaviour> s_DeferredSet;
		internal static void BeginSceneBuild() { s_Deferred = new List<Behaviour>(); s_DeferredSet = null; }
		internal static void EndSceneBuild()
		{
			var list = s_Deferred;
			s_Deferred = null;
			if (list == null) return;
			s_DeferredSet = new HashSet<Behaviour>(list);
			try
			{
				foreach (var b in list) { s_DeferredSet.Remove(b); SyncBehaviour(b); }
			}
			finally { s_DeferredSet = null; }
		}

		internal static void SyncBehaviour(Behaviour b)
		{
			if (!b.m_Registered || b.m_Destroyed) return;
			if (s_Deferred != null && s_Deferred.Contains(b)) return;
			if (s_DeferredSet != null && s_DeferredSet.Contains(b)) return;
			var go = b.m_GameObject;
			var mb = b as MonoBehaviour;
			bool active = !go.m_Destroyed && go.activeInHierarchy;
			if (active && !b.m_Awoken)
			{
				b.m_Awoken = true;
				if (mb != null) Call(mb, "Awake", null);
				if (b.m_Destroyed) return;
				active = !go.m_Destroyed && go.activeInHierarchy;
			}
			bool want = active && b.enabled;
			if (want && !b.m_EnabledState)
			{
				b.m_EnabledState = true;
				if (mb != null) Call(mb, "OnEnable", null);
			}
			else if (!want && b.m_EnabledState)
			{
				b.m_EnabledState = false;
				if (mb != null) Call(mb, "OnDisable", null);
			}
			if (!active && mb != null) StopCoroutines(mb, c => true);
		}

		internal static void SyncHierarchy(GameObject go)
		{
			if (go.m_IsAsset || go.m_Pending || go.m_Destroyed) return;
			foreach (var c in go.m_Components.ToArray())
			{
				var b = c as Behaviour;
				if (b != null) SyncBehaviour(b);
			}
			foreach (var child in go.transform.m_Children.ToArray()) SyncHierarchy(child.m_GameObject);
		}

		internal static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			var b = c as Behaviour;
			if (b != null && b.m_Registered)
			{
				var mb = b as MonoBehaviour;
				if (b.m_EnabledState)
				{
					b.m_EnabledState = false;
					if (mb != null) Call(mb, "OnDisable", null);
				}
				if (mb != null)
				{
					StopCoroutines(mb, x => true);
					CancelInvoke(mb, null);
					if (b.m_Awoken) Call(mb, "OnDestroy", null);
					lock (s_Lock) s_Behaviours.Remove(mb);
				}
			}
			c.m_Destroyed = true;
			if (c.m_GameObject != null) c.m_GameObject.RemoveComponentNow(c);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			lock (s_Lock) s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
		}

		static void ProcessDestroyQueue()
		{
			List<KeyValuePair<Object, float>> due;
			lock (s_Lock)
			{
				if (s_DestroyQueue.Count == 0) return;
				due = s_DestroyQueue.FindAll(p => p.Value <= Time.time);
				s_DestroyQueue.RemoveAll(p => p.Value <= Time.time);
			}
			foreach (var p in due)
				if (!p.Key.m_Destroyed) p.Key.DestroyNow();
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
			if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.m_Done = true;
				return c;
			}
			c.m_Stack.Push(routine);
			lock (s_Lock) s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (var c in Snap(s_Coroutines))
				if (c.m_Owner == (object)owner && !c.m_Done && match(c)) { c.m_Done = true; c.m_Stack.Clear(); }
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				if (c.m_Stack.Count == 0) { c.m_Done = true; break; }
				var top = c.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.m_Done = true; break; }
				if (c.m_Done) break;
				if (!moved) { c.m_Stack.Pop(); continue; }
				object y = top.Current;
				var custom = y as CustomYieldInstruction;
				if (custom != null)
				{
					if (!custom.keepWaiting) continue;
				}
				else if (y is IEnumerator)
				{
					c.m_Stack.Push((IEnumerator)y);
					continue;
				}
				c.m_Wait = y;
				c.m_YieldFrame = Time.frameCount;
				var wfs = y as WaitForSeconds;
				if (wfs != null) c.m_WaitUntil = Time.time + wfs.m_Seconds;
				return;
			}
			c.m_Stack.Clear();
			// Those waiting on this coroutine go on at once, as in Unity.
			foreach (var w in Snap(s_Coroutines))
				if (!w.m_Done && w.m_Wait == (object)c && !w.m_Owner.m_Destroyed) Advance(w);
		}

		static bool IsReady(Coroutine c)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame) return s_EndOfFrame;
			if (s_EndOfFrame) return false;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WaitForSeconds) return Time.time >= c.m_WaitUntil && Time.frameCount > c.m_YieldFrame;
			return Time.frameCount > c.m_YieldFrame;
		}

		static void ResumeCoroutines()
		{
			foreach (var c in Snap(s_Coroutines))
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed) { c.m_Done = true; continue; }
				if (IsReady(c)) Advance(c);
			}
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			lock (s_Lock) s_Invokes.Add(new InvokeEntry { target = mb, method = method, time = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			lock (s_Lock) s_Invokes.RemoveAll(e => e.target == (object)mb && (method == null || e.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			lock (s_Lock) return s_Invokes.Exists(e => e.target == (object)mb && (method == null || e.method == method));
		}
		static void RunInvokes()
		{
			foreach (var e in Snap(s_Invokes))
			{
				if (e.target.m_Destroyed) { lock (s_Lock) s_Invokes.Remove(e); continue; }
				if (e.time > Time.time || !Contains(s_Invokes, e)) continue;
				if (e.repeat > 0f) e.time += e.repeat; else lock (s_Lock) s_Invokes.Remove(e);
				Call(e.target, e.method, null);
			}
		}
	}
}
