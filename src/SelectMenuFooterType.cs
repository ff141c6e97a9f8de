/// <summary> セレクトメニュー下部のボタン </summary>
public enum SelectMenuFooterType
{
    /// <summary>
    /// CLOSE is 0, so it is the default footer value.
    /// </summary>
    CLOSE,          //閉じる
    COMPLETE,       //決定のみ
    RESET_COMPLETE, //リセットと決定
}
