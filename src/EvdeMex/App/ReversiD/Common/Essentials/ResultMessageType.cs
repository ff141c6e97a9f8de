namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// リザルトメッセージの管理用区分
    ///</summary>
    public enum ResultMessageType
    {
        /// <summary>
        /// Source of a result message.
        /// </summary>
        UNKNOWN,
        CLASS_MATCH,//クラスマッチ
        CUP,//カップ
        SNS_LINK,//SNS連携
        BONUS,//ボーナス
        PURCHASE, //課金
        BWMATCH, //BWMATCH
        CUSTOM_BATTLE,   //カスタムバトルリザルト
    }  
}
