namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// リプレイイベントの種類
    ///</summary>
    public enum BattleEventType
    {
        /// <summary>
        /// Event kinds recorded in a replay.
        /// </summary>
        UNKNOWN,
        TERM,   // 次のイベントに処理を送る際の間隔
        TIME,   // ゲームタイム
        WEEK,   // バトルで使われるカードの属性。どちらでもない場合は 0。 省略可
        CD,     // Add command
        CT,     // Trash command
        CP,     // Put command
        STORE,
        PURCHASE,
        CW,     // チャット
        BW,     // チーム対戦
        TOWER,
    }
}
