namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// BA戦ベットタイプ
    ///</summary>
    public enum CustomBattleBetType
    {
        /// <summary>
        /// UNKNOWN is the first member, so a default value is unknown.
        /// </summary>
        UNKNOWN,
        FREE,//無し
        COIN,//バトルベット
    }    
}
