namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// カードフラグ
    ///</summary>
    public enum CardFlag
    {
        /// <summary>
        /// UNKNOWN is the first member, so a default value is unknown.
        /// </summary>
        UNKNOWN,
        NEW,
        PROTECTED,
        /// <summary>
        /// No flag: the same value as UNKNOWN.
        /// </summary>
        NONE = UNKNOWN
    }
}
