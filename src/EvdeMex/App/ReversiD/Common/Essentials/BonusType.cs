namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// ボーナス/課金ポップアップの種類(ボーナスはSH, DA, DB, EA, EB, GA, GB, PA, PBの何かしかありえない)
    ///</summary>
    public enum BonusType
    {
                /// <summary>
                /// UNKNOWN is 0; AM is an in-app purchase and not a bonus.
                /// </summary>
                UNKNOWN,
                SH,
                DA,
                DB,
                EA,
                EB,
                GA,
                GB,
                PA,
                PB,
                AM // アプリケーション内課金
   }
}
