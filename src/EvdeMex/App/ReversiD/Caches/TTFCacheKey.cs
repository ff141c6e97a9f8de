namespace EvdeMex.App.ReversiD.Caches
{
    /// <summary>
    /// Keys for cached text rendered by screen area; UNKNOWN is the default.
    /// </summary>
    public enum TTFCacheKey
    {
        UNKNOWN,
        CARD_DETAIL_NO, //カードNo
        CARD_DETAIL_SKILL_DESC, //カードスキル説明文
        CARD_DETAIL_FLAVOR_TEXT, //カードフレーバー
        GACHA_TOP_LIMIT, //TOP画面の限定販売ガチャ
        CHARACTER_NAME, //カード名（漢字/カタカナ）
        CLASS_MATCH_STATUS, //クラスマッチ突入BOXの勝敗数
        CLASS_NAME, //クラスマッチ突入BOXのクラスの漢字
        CELL_NAME, //クエストのステージカードの経路表示
        CELL_USER_COMMENT, //クエストのステージカードの経路表示
        CELL_DESCRIPTION, //セルの説明
        CELL_XP, //セルの獲得XP
        CELL_LAST_PLAY_TIME, //セルの最終プレイ時刻
        CELL_VC_NAME, // ショップの名前
        CELL_VC_DESC, // ショップの説明
        CELL_VC_SALE_TO_TIME, // セールの終了時刻
        CELL_VC_SALE_REMAIN_COUNT, // セールの残り個数
        ALERT_MESSAGE, //アラート
        ALERT_TITLE, //アラート（タイトル）
        ALERT_BUTTON, //アラート（ボタン）
        COLOSSEUM_REWARD_CELL, //コロシアムのリワード
        BONUS_PLATE_TEXT, //ボーナスプレート
        BASIC_BANNER_CELL_MESSAGE, //バナーメッセージテキスト
        BASIC_BANNER_CELL_RESTTIME, //バナー残り時間
        MISSION_CELL, //ミッション達成報酬
        SELECT_MENU_CELL, //選択メニューのCELLに表示するアイテムの個数表示
        SELECT_MENU_TITLE, //選択メニューのタイトルに表示する動的テキスト
        COMMON, //汎用
        STAMP_HOW_TO_GET, //スタンプ獲得方法表示
        GIFTBOX_CELL, //プレゼントボックスのCELLに表示するお知らせメッセージ
    }
}
