// Stand-in for uniSWF's Tweener (not uniSWF's code): a tween moves a display object's properties
// (x, y, scaleX, scaleY, alpha, rotation, width, height, colorTransform) to the values given,
// after "delay" seconds, over "time" seconds, along the "transition" easing, advanced each frame
// of the Unity stand-in's loop by Time.deltaTime. Start values are read when the tween starts;
// the start and completion callbacks run then (never inside addTween, so callbacks chained on the
// returned TweenerObj are always called).
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.utils;
using UnityEngine;

namespace pumpkin.tweener
{
	/// <summary>
	/// addTween turns its arguments into a TweenerObj kept in a static list, Tick walks a copy of
	/// that list each frame to move, finish or drop each tween, and Easing turns transition names
	/// into curves, caching each one by name.
	/// </summary>
	public class TweenerObj
	{
		public delegate void Callback();
		public delegate void CallbackWithTarget(DisplayObject target);

		internal DisplayObject target;
		internal float time;
		internal float delay;
		internal Func<float, float> ease;
		internal readonly Dictionary<string, float> endValues = new Dictionary<string, float>();
		internal readonly Dictionary<string, float> startValues = new Dictionary<string, float>();
		internal bool hasColor;
		internal Color endColor;
		internal Color startColor;
		internal float elapsed;
		internal bool started;
		internal bool removed;

		private Callback mOnStart;
		private Callback mOnComplete;
		private Callback mOnUpdate;
		private CallbackWithTarget mOnStartWithTarget;
		private CallbackWithTarget mOnCompleteWithTarget;

		public TweenerObj OnStart(Callback callback) { mOnStart += callback; return this; }

		public TweenerObj OnComplete(Callback callback) { mOnComplete += callback; return this; }

		/// <summary>Called each frame the tween moves, after the values are set.</summary>
		public TweenerObj OnUpdate(Callback callback) { mOnUpdate += callback; return this; }

		public TweenerObj OnStartWithTarget(CallbackWithTarget callback) { mOnStartWithTarget += callback; return this; }

		public TweenerObj OnCompleteWithTarget(CallbackWithTarget callback) { mOnCompleteWithTarget += callback; return this; }

		internal void Started()
		{
			if (mOnStart != null) { mOnStart(); }
			if (mOnStartWithTarget != null) { mOnStartWithTarget(target); }
		}

		internal void Updated()
		{
			if (mOnUpdate != null) { mOnUpdate(); }
		}

		internal void Completed()
		{
			if (mOnComplete != null) { mOnComplete(); }
			if (mOnCompleteWithTarget != null) { mOnCompleteWithTarget(target); }
		}
	}

	public class Tweener
	{
		private static readonly List<TweenerObj> sTweens = new List<TweenerObj>();

		private static readonly string[] sProperties = { "x", "y", "scaleX", "scaleY", "alpha", "rotation", "width", "height" };

		public static TweenerObj addTween(DisplayObject target, GenericCollection args)
		{
			var tween = new TweenerObj { target = target, ease = Easing.Get("easeOutExpo") };
			if (args != null)
			{
				foreach (var pair in args)
				{
					switch (pair.Key)
					{
						case "time": tween.time = Convert.ToSingle(pair.Value); break;
						case "delay": tween.delay = Convert.ToSingle(pair.Value); break;
						case "transition": tween.ease = Easing.Get(pair.Value as string); break;
						case "colorTransform":
							tween.hasColor = true;
							tween.endColor = (Color)pair.Value;
							break;
						default:
							if (Array.IndexOf(sProperties, pair.Key) >= 0)
							{
								tween.endValues[pair.Key] = Convert.ToSingle(pair.Value);
							}
							else
							{
								Debug.LogWarning("Tweener: property not tweened: " + pair.Key);
							}
							break;
					}
				}
			}
			pumpkin.display.FrameTicker.EnsureHooked();
			sTweens.Add(tween);
			return tween;
		}

		/// <summary>Drops the target's tweens where they are, without their completion callbacks.</summary>
		public static void removeTweens(DisplayObject target)
		{
			foreach (var t in sTweens)
			{
				if (t.target == target) { t.removed = true; }
			}
			sTweens.RemoveAll(t => t.removed);
		}

		internal static void Tick(float deltaTime)
		{
			foreach (var tween in sTweens.ToArray())
			{
				if (tween.removed) { continue; }
				tween.elapsed += deltaTime;
				if (tween.elapsed < tween.delay) { continue; }
				try
				{
					if (!tween.started)
					{
						tween.started = true;
						Capture(tween);
						tween.Started();
						if (tween.removed) { continue; }
					}
					float t = tween.time > 0f ? Math.Min(1f, (tween.elapsed - tween.delay) / tween.time) : 1f;
					Apply(tween, t >= 1f ? 1f : tween.ease(t));
					tween.Updated();
					if (t >= 1f)
					{
						tween.removed = true;
						sTweens.Remove(tween);
						tween.Completed();
					}
				}
				catch (Exception e)
				{
					tween.removed = true;
					sTweens.Remove(tween);
					Debug.LogException(e);
				}
			}
		}

		private static void Capture(TweenerObj tween)
		{
			var d = tween.target;
			if (d == null) { return; }
			foreach (var key in tween.endValues.Keys)
			{
				tween.startValues[key] = Get(d, key);
			}
			tween.startColor = d.colorTransform;
		}

		private static void Apply(TweenerObj tween, float k)
		{
			var d = tween.target;
			if (d == null) { return; }
			foreach (var pair in tween.endValues)
			{
				float from = tween.startValues[pair.Key];
				Set(d, pair.Key, from + (pair.Value - from) * k);
			}
			if (tween.hasColor)
			{
				Color a = tween.startColor, b = tween.endColor;
				d.colorTransform = new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);
			}
		}

		private static float Get(DisplayObject d, string key)
		{
			switch (key)
			{
				case "x": return d.x;
				case "y": return d.y;
				case "scaleX": return d.scaleX;
				case "scaleY": return d.scaleY;
				case "alpha": return d.alpha;
				case "rotation": return d.rotation;
				case "width": return d.width;
				default: return d.height;
			}
		}

		private static void Set(DisplayObject d, string key, float v)
		{
			switch (key)
			{
				case "x": d.x = v; break;
				case "y": d.y = v; break;
				case "scaleX": d.scaleX = v; break;
				case "scaleY": d.scaleY = v; break;
				case "alpha": d.alpha = v; break;
				case "rotation": d.rotation = v; break;
				case "width": d.width = v; break;
				default: d.height = v; break;
			}
		}
	}

	/// <summary>Easing curves by name: progress 0..1 in, eased progress out.</summary>
	internal static class Easing
	{
		private static float Bounce(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1f / d) { return n * t * t; }
			if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}

		private static readonly Dictionary<string, Func<float, float>> sIn = new Dictionary<string, Func<float, float>>
		{
			{ "Quad", t => t * t },
			{ "Cubic", t => t * t * t },
			{ "Quart", t => t * t * t * t },
			{ "Quint", t => t * t * t * t * t },
			{ "Sine", t => 1f - (float)Math.Cos(t * Math.PI / 2) },
			{ "Expo", t => t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1)) },
			{ "Circ", t => 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t)) },
			{ "Back", t => t * t * (2.70158f * t - 1.70158f) },
			{ "Elastic", t => t <= 0f || t >= 1f ? t : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3)) },
			{ "Bounce", t => 1f - Bounce(1f - t) },
		};

		private static readonly Dictionary<string, Func<float, float>> sCache = new Dictionary<string, Func<float, float>>();

		internal static Func<float, float> Get(string name)
		{
			if (string.IsNullOrEmpty(name) || name == "linear") { return t => t; }
			Func<float, float> f;
			if (sCache.TryGetValue(name, out f)) { return f; }
			f = Make(name);
			if (f == null)
			{
				Debug.LogWarning("Tweener: unknown transition " + name + ", linear used");
				f = t => t;
			}
			sCache[name] = f;
			return f;
		}

		private static Func<float, float> Make(string name)
		{
			Func<float, float> fin;
			if (name.StartsWith("easeInOut") && sIn.TryGetValue(name.Substring(9), out fin))
			{
				return t => t < 0.5f ? fin(t * 2f) / 2f : 1f - fin((1f - t) * 2f) / 2f;
			}
			if (name.StartsWith("easeOutIn") && sIn.TryGetValue(name.Substring(9), out fin))
			{
				return t => t < 0.5f ? (1f - fin(1f - t * 2f)) / 2f : 0.5f + fin(t * 2f - 1f) / 2f;
			}
			if (name.StartsWith("easeIn") && sIn.TryGetValue(name.Substring(6), out fin))
			{
				return fin;
			}
			if (name.StartsWith("easeOut") && sIn.TryGetValue(name.Substring(7), out fin))
			{
				return t => 1f - fin(1f - t);
			}
			return null;
		}
	}
}
