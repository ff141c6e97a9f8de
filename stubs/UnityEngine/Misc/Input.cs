// Stand-in for Unity's Input, Touch, TouchScreenKeyboard and LocationService (not Unity's code).
// There is no device: no keys; location off unless REVERSID_LOCATION gives one (see LocationService).
// The host (or the uniSWF stand-in's tap) shows a touch with Input.SimulateTouch(position, phase):
// during the next HostLoop.RunFrame, touchCount is 1 and GetTouch(0) gives it (mousePosition follows
// it); it is cleared after that frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Ended = 3, Canceled = 4 }
	public enum TouchType { Indirect = 1 }
	public enum IMECompositionMode { Auto = 0, On = 1, Off = 2 }
	public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
		public float pressure { get; set; }
	}

	public struct LocationInfo
	{
		public float latitude { get; internal set; }
		public float longitude { get; internal set; }
		public double timestamp { get; internal set; }
	}

	// The device's location: off, unless the setting REVERSID_LOCATION="lat,lon" (degrees, e.g.
	// "25.03,121.56") gives one; then the service is enabled, Start makes it Running and lastData is
	// that place.
	public class LocationService
	{
		public const string SETTING = "REVERSID_LOCATION";
		static LocationInfo? Given()
		{
			string value = Environment.GetEnvironmentVariable(SETTING);
			if (string.IsNullOrEmpty(value)) return null;
			string[] parts = value.Split(',');
			float lat, lon;
			if (parts.Length != 2
				|| !float.TryParse(parts[0].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lat)
				|| !float.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out lon)) return null;
			return new LocationInfo { latitude = lat, longitude = lon, timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 };
		}
		public bool isEnabledByUser { get { return Given().HasValue; } }
		public LocationServiceStatus status { get; private set; } = LocationServiceStatus.Stopped;
		public LocationInfo lastData { get { return status == LocationServiceStatus.Running ? Given() ?? new LocationInfo() : new LocationInfo(); } }
		public void Start() { status = Given().HasValue ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }
		public void Start(float desiredAccuracyInMeters) { Start(); }
		public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { Start(); }
		public void Stop() { status = LocationServiceStatus.Stopped; }
	}

	public class Input
	{
		static readonly LocationService s_Location = new LocationService();
		public static LocationService location { get { return s_Location; } }
		static readonly List<Touch> s_Pending = new List<Touch>();
		static Touch[] s_Touches = new Touch[0];
		static Vector3 s_Mouse;

		// Host hook: a touch seen by the next frame only.
		public static void SimulateTouch(Vector2 position, TouchPhase phase)
		{
			lock (s_Pending) s_Pending.Add(new Touch { fingerId = s_Pending.Count, position = position, rawPosition = position, phase = phase, tapCount = 1, pressure = 1f });
		}
		internal static void BeginFrame()
		{
			lock (s_Pending)
			{
				s_Touches = s_Pending.ToArray();
				s_Pending.Clear();
			}
			if (s_Touches.Length > 0) s_Mouse = s_Touches[s_Touches.Length - 1].position;
		}
		internal static void EndFrame() { s_Touches = new Touch[0]; }

		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
			return s_Touches[index];
		}
		public static Vector3 mousePosition { get { return s_Mouse; } }
		public static IMECompositionMode imeCompositionMode { get; set; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKeyUp(string name) { return false; }
	}

	public enum TouchScreenKeyboardType { Default = 0, URL = 3, NumberPad = 4, Search = 10 }

	// No keyboard comes up: the text is what was given (or set) and the keyboard is done at once when
	// closed by the code or the host.
	public class TouchScreenKeyboard
	{
		public enum Status { Visible = 0, Done = 1, Canceled = 2 }

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get { return status == Status.Done; } }
		public Status status { get; set; }
		public RangeInt selection { get; set; }
		public int characterLimit { get; set; }
		public TouchScreenKeyboardType type { get; private set; }
		public static bool visible { get { return false; } }
		public static Rect area { get { return new Rect(0, 0, 0, 0); } }

		public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default); }
		// The keyboard opened last: the host types into it (player's `type TEXT`).
		public static TouchScreenKeyboard Shown { get; private set; }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return Shown = new TouchScreenKeyboard { text = text ?? "", type = keyboardType, active = true, status = Status.Visible }; }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) { return Open(text, keyboardType); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) { return Open(text, keyboardType); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) { return Open(text, keyboardType); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert) { return Open(text, keyboardType); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) { return Open(text, keyboardType); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder, int characterLimit) { var k = Open(text, keyboardType); k.characterLimit = characterLimit; return k; }
	}

	public struct RangeInt
	{
		public int start, length;
		public RangeInt(int start, int length) { this.start = start; this.length = length; }
		public int end { get { return start + length; } }
	}

	public enum KeyCode { None = 0, Escape = 27, Home = 278, Menu = 319 }
}
