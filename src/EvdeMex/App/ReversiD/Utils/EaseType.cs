/*
 * GetEasing turns an Easing value into one of these curve functions as a delegate, so a caller can
 * swap curves while calling them the same way with start, end and progress. The Expo curves miss
 * start at value 0 by 1/1024 of the span, and easeOutExpo misses end at value 1 by the same
 * amount. Value is never clamped, so progress outside 0..1 carries a curve on past its ends.
 */
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Utils
{
	/// <summary>
	/// The easing curves of Easing (http://easings.net): each maps value 0..1 to start..end.
	/// </summary>
	public static class EaseType
	{
		/// <summary>
		/// BACK sets how far the Back curves swing past their ends. For example, easeInBack from 0
		/// to 100 at 0.5 gives 100*0.25*(2.70158*0.5-1.70158), about -8.8, which is below start.
		/// </summary>
		private const float BACK = 1.70158f;

		public static Func<float, float, float, float> GetEasing(Easing easing)
		{
			// Any Easing value without a case here falls to linear.
			switch (easing)
			{
				case Easing.easeInQuad: return easeInQuad;
				case Easing.easeOutQuad: return easeOutQuad;
				case Easing.easeInOutQuad: return easeInOutQuad;
				case Easing.easeInExpo: return easeInExpo;
				case Easing.easeOutExpo: return easeOutExpo;
				case Easing.easeInOutExpo: return easeInOutExpo;
				case Easing.easeInBack: return easeInBack;
				case Easing.easeOutBack: return easeOutBack;
				case Easing.easeInOutBack: return easeInOutBack;
				case Easing.easeInOutCirc: return easeInOutCirc;
				case Easing.easeInSine: return easeInSine;
				case Easing.easeOutSine: return easeOutSine;
				case Easing.easeInOutSine: return easeInOutSine;
				case Easing.easeOutBounce: return easeOutBounce;
				default: return linear;
			}
		}

		public static float linear(float start, float end, float value)
		{
			return start + (end - start) * value;
		}

		public static float easeInQuad(float start, float end, float value)
		{
			return (end - start) * value * value + start;
		}

		public static float easeOutQuad(float start, float end, float value)
		{
			// With start 0, end 100 and value 0.5, this gives -100*0.5*(0.5-2) = 75, ahead of the
			// linear 50.
			return -(end - start) * value * (value - 2f) + start;
		}

		public static float easeInOutQuad(float start, float end, float value)
		{
			// Here end becomes the span and value is doubled. The first half (doubled value below
			// 1) eases in over half the span, and the second half eases out over the rest. From 0
			// to 100, value 0.25 gives 12.5 and value 0.75 gives 87.5.
			end -= start;
			value *= 2f;
			if (value < 1f) { return end * 0.5f * value * value + start; }
			value -= 1f;
			return -end * 0.5f * (value * (value - 2f) - 1f) + start;
		}

		public static float easeInExpo(float start, float end, float value)
		{
			return (end - start) * Mathf.Pow(2f, 10f * (value - 1f)) + start;
		}

		public static float easeOutExpo(float start, float end, float value)
		{
			return (end - start) * (-Mathf.Pow(2f, -10f * value) + 1f) + start;
		}

		public static float easeInOutExpo(float start, float end, float value)
		{
			end -= start;
			value *= 2f;
			if (value < 1f) { return end * 0.5f * Mathf.Pow(2f, 10f * (value - 1f)) + start; }
			value -= 1f;
			return end * 0.5f * (-Mathf.Pow(2f, -10f * value) + 2f) + start;
		}

		public static float easeInBack(float start, float end, float value)
		{
			return (end - start) * value * value * ((BACK + 1f) * value - BACK) + start;
		}

		public static float easeOutBack(float start, float end, float value)
		{
			value -= 1f;
			return (end - start) * (value * value * ((BACK + 1f) * value + BACK) + 1f) + start;
		}

		public static float easeInOutBack(float start, float end, float value)
		{
			float s = BACK * 1.525f;
			end -= start;
			value *= 2f;
			if (value < 1f) { return end * 0.5f * (value * value * ((s + 1f) * value - s)) + start; }
			// Subtracting 2 puts the second half's value in -1..0, so at input 1 the cubic term is
			// 0 and end*0.5*2 lands on end.
			value -= 2f;
			return end * 0.5f * (value * value * ((s + 1f) * value + s) + 2f) + start;
		}

		public static float easeInOutCirc(float start, float end, float value)
		{
			end -= start;
			value *= 2f;
			if (value < 1f) { return -end * 0.5f * (Mathf.Sqrt(1f - value * value) - 1f) + start; }
			value -= 2f;
			return end * 0.5f * (Mathf.Sqrt(1f - value * value) + 1f) + start;
		}

		public static float easeInSine(float start, float end, float value)
		{
			end -= start;
			return -end * Mathf.Cos(value * Mathf.PI * 0.5f) + end + start;
		}

		public static float easeOutSine(float start, float end, float value)
		{
			return (end - start) * Mathf.Sin(value * Mathf.PI * 0.5f) + start;
		}

		public static float easeInOutSine(float start, float end, float value)
		{
			return -(end - start) * 0.5f * (Mathf.Cos(Mathf.PI * value) - 1f) + start;
		}

		public static float easeOutBounce(float start, float end, float value)
		{
			end -= start;
			// The curve is four parabolas split at 1/2.75, 2/2.75 and 2.5/2.75 of the way, each
			// later one shifted to its own middle and lifted nearer end. At value 1 the last gives
			// 7.5625*(0.125/2.75)^2 + 0.984375 = 1, landing on end.
			if (value < 1f / 2.75f) { return end * (7.5625f * value * value) + start; }
			if (value < 2f / 2.75f) { value -= 1.5f / 2.75f; return end * (7.5625f * value * value + 0.75f) + start; }
			if (value < 2.5f / 2.75f) { value -= 2.25f / 2.75f; return end * (7.5625f * value * value + 0.9375f) + start; }
			value -= 2.625f / 2.75f;
			return end * (7.5625f * value * value + 0.984375f) + start;
		}
	}
}
