namespace EvdeMex.App.ReversiD.Utils
{
    /// <summary>
    /// A step of a tween sequence that changes nothing: the next tween starts its time earlier,
    /// so the two overlap.
    /// </summary>
    public class TimeSlide : Tween
    {
        public TimeSlide(float time) : base(0f, 0f, time, 0f, Easing.linear)
        {
            OnUpdate((float value) => { });
        }
    }
}
