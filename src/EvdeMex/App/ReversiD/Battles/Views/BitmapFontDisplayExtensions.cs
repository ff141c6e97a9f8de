namespace EvdeMex.App.ReversiD.Battles
{
    using System.Collections;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using UnityEngine;

    /// <summary>
    /// Number animations of the battle's bitmap-font displays (the damage numbers).
    /// </summary>
    public static class BitmapFontDisplayExtensions
    {
        /// <summary>
        /// After <paramref name="delay"/> seconds, counts the display's number from
        /// <paramref name="from"/> to <paramref name="to"/> over <paramref name="duration"/>
        /// seconds, one step a frame; the display ends on <paramref name="to"/>.
        /// </summary>
        public static Routine2 CountUp(this BitmapFontDisplay display, float from, int to, float delay, float duration)
        {
            return Routine2.FromEnumerator(CountUpRoutine(display, from, to, delay, duration));
        }

        private static IEnumerator CountUpRoutine(BitmapFontDisplay display, float from, int to, float delay, float duration)
        {
            if (display == null) yield break;
            var waited = 0f;
            while (waited < delay)
            {
                waited += Time.deltaTime;
                yield return null;
            }
            var elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                var t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
                display.Num = Mathf.RoundToInt(Mathf.Lerp(from, to, t));
                yield return null;
            }
            display.Num = to;
        }
    }
}
