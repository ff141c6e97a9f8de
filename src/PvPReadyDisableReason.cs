public enum PvPReadyDisableReason
{
    /// <summary>
    /// Only OK (0) allows preparing a match. Values 1 to 9 each name a reason preparation is
    /// refused.
    /// </summary>
    OK                      = 0, //対戦準備可能
    DISABLED_DEVICE_SETTING = 1, //BLE機能オフ
    INVALID_LIVE_SERVER     = 2, //無効なライブサーバー
    PVP_MAINTENANCE         = 3, //対戦一時停止
    LOCKED_MAIN_SCENE       = 4, //MainSceneが操作不能
    FIRST_PLAY              = 5, //初回起動
    INVALID_APP_MODE        = 6, //ProductionAppモードでない
    BATTLE_RESTRICTION      = 7, //バトル制限 チュートリアル中など
    IN_WEBVIEW              = 8, //WebView表示中
    TEMP                    = 9,
}
