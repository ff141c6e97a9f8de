namespace EvdeMex.App.ReversiD.Presentations
{
    using System.Collections;
    using EvdeMex.App.ReversiD.Utils;
    using pumpkin.display;

    /// <summary>
    /// Simple animations of display objects.
    /// </summary>
    public static class BasicAnimation
    {
        /// <summary>
        /// The object grows from scale from to peak, then settles at to: it reaches the peak at
        /// peakTime and stops at endTime (seconds).
        /// </summary>
        public static IEnumerator ZoomUp(DisplayObject target, float from, float to, float peak, float peakTime, float endTime)
        {
            if (target == null)
            {
                return Routine2.Empty();
            }
            var settle = endTime > peakTime ? endTime - peakTime : 0f;
            return Routine2.Serial(
                Routine2.Func(() => target.scaleX = target.scaleY = from),
                Tween.Create(from, peak > 0 ? peak : to, peakTime, 0, Easing.easeOutExpo)
                    .OnUpdate(v => target.scaleX = target.scaleY = v)
                    .ToRoutine(),
                Tween.Create(peak > 0 ? peak : to, to, settle, 0, Easing.easeInOutExpo)
                    .OnUpdate(v => target.scaleX = target.scaleY = v)
                    .ToRoutine(),
                Routine2.Func(() => target.scaleX = target.scaleY = to));
        }
    }
}
