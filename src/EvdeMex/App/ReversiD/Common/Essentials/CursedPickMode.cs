namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// CPモード定義
    ///</summary>
    public enum CursedPickMode
    {
        /// <summary>
        /// UNKNOWN is the first member, so a default value is unknown.
        /// </summary>
        UNKNOWN,
        CURSED, //呪われ
        UNCURSED, //祝福
    }
}
