// Stand-in for Unity's Time (not Unity's code): advanced by HostLoop.RunFrame. realtimeSinceStartup
// is the wall clock since the program started.
using System.Diagnostics;

namespace UnityEngine
{
	public class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static float s_TimeScale = 1f;

		/// <summary>
		/// This always holds the frame's value, even inside FixedUpdate, where Unity's time returns
		/// fixedTime.
		/// </summary>
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }

		static float s_LevelLoadTime;
		internal static void MarkLevelLoaded() { s_LevelLoadTime = time; }

		internal static void Advance(float dt)
		{
			if (dt < 0f) dt = 0f;
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			float scaled = (dt > maximumDeltaTime ? maximumDeltaTime : dt) * s_TimeScale;
			deltaTime = scaled;
			time += scaled;
		}
	}
}
