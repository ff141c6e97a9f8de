// Part of the uniSWF stand-in (not uniSWF's code): runs once a frame of the Unity stand-in's loop
// (HostLoop.FrameUpdate): playing clips move a frame, ENTER_FRAME goes to its listeners that are on
// a live stage (the stage's update drives its display list: an object off the list, or left on the
// stage of an unloaded scene, gets none), tweens advance by Time.deltaTime.
using System;
using System.Collections.Generic;
using pumpkin.events;
using UnityEngine;

namespace pumpkin.display
{
	internal static class FrameTicker
	{
		private static readonly List<EventDispatcher> sEnterFrame = new List<EventDispatcher>();
		private static readonly List<MovieClip> sPlaying = new List<MovieClip>();
		private static bool sHooked;

		private static void Hook()
		{
			if (sHooked) { return; }
			sHooked = true;
			HostLoop.FrameUpdate += Tick;
		}

		internal static void AddEnterFrame(EventDispatcher d)
		{
			Hook();
			if (!sEnterFrame.Contains(d)) { sEnterFrame.Add(d); }
		}

		internal static void RemoveEnterFrame(EventDispatcher d)
		{
			sEnterFrame.Remove(d);
		}

		internal static void AddPlaying(MovieClip mc)
		{
			Hook();
			if (!sPlaying.Contains(mc)) { sPlaying.Add(mc); }
		}

		internal static void EnsureHooked() { Hook(); }

		private static void Tick()
		{
			sPlaying.RemoveAll(mc => !mc.Advance());

			foreach (var d in sEnterFrame.ToArray())
			{
				if (!sEnterFrame.Contains(d)) { continue; }
				var shown = d as DisplayObject;
				if (shown != null && !Stage.IsLive(shown.stage)) { continue; }
				try
				{
					d.dispatchEvent(new CEvent(CEvent.ENTER_FRAME, false));
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}

			pumpkin.tweener.Tweener.Tick(Time.deltaTime);
		}
	}
}
