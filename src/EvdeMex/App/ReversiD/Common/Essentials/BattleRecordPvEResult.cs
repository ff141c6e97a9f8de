namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// バトルのレコード用定義
    ///</summary>
    public enum BattleRecordPvEResult
    {
        /// <summary>
        /// Stored as numbers, so keep -1, 0 and 1 as they are.
        /// </summary>
        LOSE = -1, //敗北
        ABORT = 0, //中断
        CLEAR = 1, //クリア
    }
}
