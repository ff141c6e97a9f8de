namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// スキルの貫通の種類の定義
    ///</summary>
    public enum PenetrateType
    {
        /// <summary>
        /// UNKNOWN is the first member, so a default value is unknown.
        /// </summary>
        UNKNOWN,
        NO_BUFF, //防御力考慮なし
        WITH_BUFF //防御力考慮あり
    }
}
