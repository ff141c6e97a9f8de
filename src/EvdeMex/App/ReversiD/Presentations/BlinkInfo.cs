using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Presentations
{
	/// <summary>
	/// One target of Blink: its range, its cycle and what a value does to it (by default, sets its
	/// alpha). Time is the phase in radians of cos, taken from BlinkSpeed's clock of its cycle so
	/// that targets of one cycle blink together; startTime shifts it by seconds.
	/// </summary>
	public class BlinkInfo
	{
		private readonly Action<pumpkin.display.DisplayObject, float> mExec;

		public BlinkInfo(pumpkin.display.DisplayObject target, float cycleTime, float min, float max, Action<pumpkin.display.DisplayObject, float> exec, BlinkType type, float startTime)
		{
			Target = target;
			CycleTime = cycleTime;
			Min = min;
			Max = max;
			Type = type;
			StartTime = startTime;
			mExec = exec;
		}

		public pumpkin.display.DisplayObject Target { get; private set; }
		public float CycleTime { get; private set; }
		public float Min { get; private set; }
		public float Max { get; private set; }
		public BlinkType Type { get; private set; }
		public float StartTime { get; private set; }

		/// <summary>
		/// The phase: SOFT turns smoothly, HARD jumps between 0 and pi every half cycle.
		/// </summary>
		public float Time
		{
			get
			{
				if (CycleTime <= 0f)
				{
					return 0f;
				}
				float elapsed = BlinkSpeed.GetTime(CycleTime) + StartTime;
				float cycles = elapsed / CycleTime;
				if (Type == BlinkType.HARD)
				{
					return (Mathf.FloorToInt(cycles * 2f) % 2 == 0) ? 0f : Mathf.PI;
				}
				return (cycles - Mathf.Floor(cycles)) * Mathf.PI * 2f;
			}
		}

		public void Exec(pumpkin.display.DisplayObject target, float value)
		{
			if (mExec != null)
			{
				mExec(target, value);
			}
			else if (target != null)
			{
				target.alpha = value;
			}
		}
	}

	/// <summary>
	/// The clocks of the blinks: seconds run since the engine started, one clock a cycle time,
	/// advanced once a frame by UpdateAll.
	/// </summary>
	public static class BlinkSpeed
	{
		private static readonly System.Collections.Generic.Dictionary<float, float> sTimes = new System.Collections.Generic.Dictionary<float, float>();

		public static void Initialize()
		{
			sTimes.Clear();
		}

		public static void UpdateAll()
		{
			var keys = new System.Collections.Generic.List<float>(sTimes.Keys);
			foreach (var key in keys)
			{
				// Kept within one cycle so the clock never loses precision.
				sTimes[key] = (sTimes[key] + UnityEngine.Time.deltaTime) % key;
			}
		}

		public static float GetTime(float cycleTime)
		{
			float time;
			if (!sTimes.TryGetValue(cycleTime, out time))
			{
				sTimes[cycleTime] = 0f;
				time = 0f;
			}
			return time;
		}
	}
}
