/// <summary>
/// Serializable with implicit values, so reordering members changes the stored numbers. NONE is 0.
/// </summary>
[System.Serializable]
public enum NotificationEventTypes
{
    NONE,
    TERM,       //期限で通知するイベント
    TIME,       //時間で通知するイベント
    WEEK,       //週で通知するイベント
    STORE,      //お店で通知するイベント
    QUEST,      //クエスト
    TOWER,      //巨塔
    COLOSSEUM,  //コロシアム
    CLASS_MATCH,//クラスマッチ
    CUP_COLOSSEUM,  //コロシアムカップ
    CUP,        //カップ
    BWMATCH,    //疾風号
    BATTLECOIN, //バトルコイン
    MISSION,    //ミッション
    EVENTCOIN,  //イベントコイン
}
