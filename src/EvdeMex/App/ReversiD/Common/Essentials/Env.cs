namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum Env
    {
        /// <summary>
        /// UNKNOWN is the first member, so a default value is unknown.
        /// </summary>
        UNKNOWN,
        HEAVEN,
        HELL,
        TITAN,
        EVENT,
        /// <summary>
        /// Day and night areas are the heaven and hell stages; Event is EVENT.
        /// </summary>
        DAY = HEAVEN,
        NIGHT = HELL,
        Event = EVENT,
        NULL = UNKNOWN,
    }
}
