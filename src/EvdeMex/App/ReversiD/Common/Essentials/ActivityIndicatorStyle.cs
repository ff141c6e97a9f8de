namespace EvdeMex.App.ReversiD.Common.Essentials
{
    ///<summary>
    /// スタイル定義。
    /// 新しく追加した際はこちらのコードも修正する
    /// Essentials/Views/Managers/ActivityIndicatoryManager/ActivityIndicator/ActivityIndicatorStyleFactory.cs
    ///</summary>
    public enum ActivityIndicatorStyle
    {
        /// <summary>
        /// Each new style also needs a matching case in the style factory named above.
        /// </summary>
        LOADING,        //くるくる回るやつ
        PIECE_WHITE,    //ロードアクティビティインジケータ（白ピース版）
        PIECE_BLACK     //ロードアクティビティインジケータ（黒ピース版）
    }
}
