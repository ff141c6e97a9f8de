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
    }
}
