/*
 * Provides float, int and decimal math helpers for min, max, rounding to int, power and clamping.
 * The public overloads forward to private generic versions that compare through
 * Comparer<T>.Default. RoundToInt is also an extension on float, and it rounds half away from
 * zero, unlike the default Math.Round.
 */
using System;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Utils.Essentials
{
    public static class STMath
    {
        #region Constants
        public const float PI = 3.1415927F;
        public const float Infinity = Single.PositiveInfinity;
        public const float NegativeInfinity = Single.NegativeInfinity;
        /// <summary>
        /// Multiplying degrees by this gives radians, so 180 times it is PI.
        /// </summary>
        public const float Deg2Rad = 0.017453292F;
        public const float Rad2Deg = 57.29578F;
        #endregion

        #region utility methods
        public static float Max(params float[] values)
        {
            return Max<Single>(values);
        }

        public static int Max(params int[] values)
        {
            return Max<int>(values);
        }

        private static T Max<T>(params T[] values) where T : IComparable
        {
            // Requires at least one value, because values[0] is read first; on a tie the later
            // value is kept.
            T max = values[0];
            for (int i = 1; i < values.Length; ++i)
            {
                T v = values[i];
                max = Comparer<T>.Default.Compare(max, v) > 0 ? max : v;
            }
            return max;
        }

        public static float Min(params float[] values)
        {
            return Min<float>(values);
        }

        public static decimal Min(params decimal[] values)
        {
            return Min<decimal>(values);
        }

        public static int Min(params int[] values)
        {
            return Min<int>(values);
        }

        private static T Min<T>(params T[] values) where T : IComparable
        {
            // Also requires a non-empty array; on a tie the later value is kept.
            T max = values[0];
            for (int i = 1; i < values.Length; ++i)
            {
                T v = values[i];
                max = Comparer<T>.Default.Compare(max, v) < 0 ? max : v;
            }
            return max;
        }

        public static int FloorToInt(float v)
        {
            // Rounds toward negative infinity, so -1.5 gives -2.
            return (int)Math.Floor(v);
        }

        public static int CeilToInt(float v)
        {
            // Rounds toward positive infinity, so -1.5 gives -1.
            return (int)Math.Ceiling(v);
        }

        public static int RoundToInt(this float v)
        {
            // Midpoints go away from zero: 2.5 gives 3 and -2.5 gives -3, where plain Math.Round
            // would give 2 and -2.
            return (int)Math.Round(v, MidpointRounding.AwayFromZero);
        }

        public static int RoundDecimalToInt(decimal v)
        {
            return (int)Math.Round(v, MidpointRounding.AwayFromZero);
        }

        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }

        public static float Clamp(float v, float min, float max) { return Clamp<Single>(v, min, max); }

        public static decimal Clamp(decimal v, decimal min, decimal max) { return Clamp<decimal>(v, min, max); }

        public static int Clamp(int v, int min, int max) { return Clamp<int>(v, min, max); }

        public static float Clamp01(float v) { return Clamp<Single>(v, 0F, 1F); }

        private static T Clamp<T>(T v, T min, T max)
        {
            var comparer = Comparer<T>.Default;
            // Both bounds are inclusive and min is checked first. Clamp(5, 0, 3) gives 3, and
            // Clamp01(-0.2) gives 0.
            return comparer.Compare(v, min) <= 0 ? min :
                comparer.Compare(v, max) >= 0 ? max : v;
        }
        #endregion
    }
}
