namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// メッセージの状態を定義
    ///</summary>
    public enum ResultMessageStatus
    {
        /// <summary>
        /// UNKNOWN is the first member, so a default value is unknown.
        /// </summary>
        UNKNOWN,
        CANCEL,//キャンセル
        OPEN,//開封済
    }
}
