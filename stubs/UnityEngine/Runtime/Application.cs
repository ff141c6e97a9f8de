// Stand-in for Unity's Application (not Unity's code). The program's data live in one folder, the
// environment variable UNITY_STANDIN_DATA or else ./unity-data:
//   persistentDataPath = <data>/persistent, temporaryCachePath = <data>/cache,
//   streamingAssetsPath = <data>/StreamingAssets, dataPath = <data> (Resources in <data>/Resources).
// platform is RuntimePlatform.LinuxPlayer unless UNITY_STANDIN_PLATFORM names another value.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
	}
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
	public enum ThreadPriority { Low = 0, Normal = 2 }

	public class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event Action quitting;

		// logMessageReceived is raised on the loop's thread: messages logged on other threads wait for
		// the next frame.
		static readonly System.Collections.Generic.Queue<Action> s_OtherThreadLogs = new System.Collections.Generic.Queue<Action>();
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (!HostLoop.OnLoopThread)
			{
				lock (s_OtherThreadLogs) s_OtherThreadLogs.Enqueue(() => RaiseLog(condition, stackTrace, type));
				return;
			}
			var m = logMessageReceived;
			if (m != null) m(condition, stackTrace, type);
		}
		internal static void FlushOtherThreadLogs()
		{
			while (true)
			{
				Action a;
				lock (s_OtherThreadLogs) { if (s_OtherThreadLogs.Count == 0) return; a = s_OtherThreadLogs.Dequeue(); }
				a();
			}
		}

		static string s_Data;
		public static string DataRoot
		{
			get
			{
				if (s_Data == null)
				{
					var env = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
					s_Data = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "unity-data") : env);
				}
				return s_Data;
			}
		}
		static string Folder(string name, bool create)
		{
			var p = Path.Combine(DataRoot, name);
			if (create) Directory.CreateDirectory(p);
			return p;
		}
		public static string persistentDataPath { get { return Folder("persistent", true); } }
		public static string temporaryCachePath { get { return Folder("cache", true); } }
		public static string streamingAssetsPath { get { return Folder("StreamingAssets", false); } }

		static RuntimePlatform? s_Platform;
		public static RuntimePlatform platform
		{
			get
			{
				if (!s_Platform.HasValue)
				{
					RuntimePlatform p;
					var env = Environment.GetEnvironmentVariable("UNITY_STANDIN_PLATFORM");
					s_Platform = !string.IsNullOrEmpty(env) && Enum.TryParse(env, out p) ? p : RuntimePlatform.LinuxPlayer;
				}
				return s_Platform.Value;
			}
		}
		public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; } }
		/// <summary>
		/// Always true here; Unity's is false in the Editor outside Play Mode, even when isEditor
		/// is true.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isFocused { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get; set; } = "1.0.0";
		public static string identifier { get; set; } = "jp.standin.reversid";
		public static string productName { get; set; } = "ReversiD";
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// This only logs the URL, while Unity passes it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void Quit() { Quit(0); }
		public static void Quit(int exitCode)
		{
			if (HostLoop.QuitRequested) return;
			HostLoop.Broadcast("OnApplicationQuit");
			var q = quitting;
			if (q != null) q();
			HostLoop.QuitRequested = true;
		}
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1 }

	// A 640x1136 portrait screen unless the host or the code sets another size.
	public sealed class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 1136;
		public static float dpi { get; set; } = 326f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool fullScreen { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		/// <summary>
		/// Width and height change at once here, while Unity applies a new resolution when the
		/// current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
		/// <summary>
		/// preferredRefreshRate is ignored.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }
	}

	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "StandIn Device"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string graphicsDeviceName { get { return "StandIn GPU"; } }
	}

	public sealed class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	public class Handheld
	{
		/// <summary>
		/// This does nothing, while Unity vibrates the device on handheld platforms.
		/// </summary>
		public static void Vibrate() { }
	}

	public sealed class Caching
	{
		/// <summary>
		/// These report success without touching any cache, and IsVersionCached always answers
		/// false, while Unity's answers reflect what is really cached.
		/// </summary>
		public static bool ClearCache() { return true; }
		public static bool CleanCache() { return true; }
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return false; }
		public static bool IsVersionCached(string url, Hash128 hash) { return false; }
	}
}
