/*
 * Holds the display text for alert dialogs: three enums name the titles, message bodies and button
 * labels, and three private static dictionaries map each enum value to its text. Lookups go
 * through EnumToTitle, EnumToMessage (or the ToMessage extension, which forwards to it) and
 * EnumToLabel, and each one is a plain dictionary index. A value with no entry therefore throws
 * KeyNotFoundException instead of returning a fallback. The tables are filled once by static
 * initialization and nothing here changes them afterwards. Many texts hold composite-format slots
 * such as {0} that come back unfilled, so the caller must supply arguments in the order each text
 * expects.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Alerts
{
    /// <summary>
    /// Static and non-generic at namespace level, which C# requires before ToMessage can be
    /// declared as an extension method. There is no instance state: all three tables are built
    /// during the type's static initialization, before any member is first used. If a table
    /// initializer throws, for example on a repeated key, the type fails to initialize, and every
    /// later call into it throws TypeInitializationException.
    /// </summary>
    public static class AlertDefinition
    {

        /// <summary>
        /// Keys for the titles table. Members get implicit int values from 0 in declaration order,
        /// so default(Title) is INFO, and inserting a member shifts the number of every member
        /// after it. Lookups by name are unaffected, but any integer stored or compared elsewhere
        /// would then point at a different title. A new member also needs an entry in titles, or
        /// EnumToTitle throws for it.
        /// </summary>
        public enum Title
        {
            /// <summary>
            /// お知らせ表示
            /// </summary>
            INFO,
            /// <summary>
            /// pushトークン取得
            /// </summary>
            PUSH_TOKEN,
            /// <summary>
            /// スターピース購入用
            /// </summary>
            STAR_PIECE,
            /// <summary>
            /// スタミナ課金回復用
            /// </summary>
            RECOVERY_STAMINA,
            /// <summary>
            /// 記憶装置不足
            /// </summary>
            SHORT_STORAGE,
            /// <summary>
            /// アカウント停止
            /// </summary>
            ACCOUNT_BAN,
            /// <summary>
            /// メンテ中
            /// </summary>
            MAINTENANCE,
            /// <summary>
            /// セッション切断
            /// </summary>
            SESSION,
            /// <summary>
            /// ダウンロードエラー
            /// </summary>
            DOWNLOAD_ERROR,
            /// <summary>
            /// アプリ更新
            /// </summary>
            APP_UPDATE,
            /// <summary>
            /// ゴールド不足
            /// </summary>
            SHORT_GOLD,
            /// <summary>
            /// イベントコイン不足
            /// </summary>
            SHORT_EVENTCOIN,
            /// <summary>
            /// 開放前のイベント
            /// </summary>
            DEACTIVE_EVENT,
            /// <summary>
            /// スタミナ不足
            /// </summary>
            SHORT_STAMINA,
            /// <summary>
            /// 対戦
            /// </summary>
            BATTLE,
            /// <summary>
            /// 強化実行
            /// </summary>
            POWER_UP,
            /// <summary>
            /// 強化確認
            /// </summary>
            POWER_UP_CONFIRM,
            /// <summary>
            /// 技強化結果
            /// </summary>
            POWER_UP_SKILL,
            /// <summary>
            /// 進化確認
            /// </summary>
            EVOLUTION,
            /// <summary>
            /// 進化確認
            /// </summary>
            EVOLUTION_CONFIRM,
            /// <summary>
            /// カード売却
            /// </summary>
            SELL,
            /// <summary>
            /// カード売却確認
            /// </summary>
            SELL_CONFIRM,
            /// <summary>
            /// カード売却結果
            /// </summary>
            SELL_COMPLETE,
            /// <summary>
            /// 進化素材販売
            /// </summary>
            SALE_EVO_ITEM,
            /// <summary>
            /// 期間外の売却
            /// </summary>
            SALE_OUT_OF_SCHEDULE,
            /// <summary>
            /// 売却開始
            /// </summary>
            SALE_ENTER,
            /// <summary>
            /// デッキ自動編成
            /// </summary>
            DECK_EDIT_AUTO,
            /// <summary>
            /// デッキ編成
            /// </summary>
            DECK_EDIT,
            /// <summary>
            /// リーダーチェンジ
            /// </summary>
            CHANGE_LEADER,
            /// <summary>
            /// 入手不可
            /// </summary>
            UNAVAILABLE_ITEM,
            /// <summary>
            /// カード箱スロット拡張
            /// </summary>
            ADD_CARD_BOX,
            /// <summary>
            /// フレンド解除
            /// </summary>
            FRIEND_DELETE,
            /// <summary>
            /// フレンド
            /// </summary>
            FRIEND,
            /// <summary>
            /// 招待コード
            /// </summary>
            FRIEND_INTRODUCE,
            /// <summary>
            /// 招待コード
            /// </summary>
            FRIEND_INTRODUCE_CODE,
            /// <summary>
            /// ユーザー名入力
            /// </summary>
            USER_NAME_INPUT,
            /// <summary>
            /// ユーザー名確認
            /// </summary>
            USER_NAME_CONFIRM,
            /// <summary>
            /// デッキ名変更確認
            /// </summary>
            DECK_NAME_INPUT,
            /// <summary>
            /// 変更完了
            /// </summary>
            CHANGE_SUCCESS,
            /// <summary>
            /// 変更失敗
            /// </summary>
            CHANGE_FAILURE,
            /// <summary>
            /// 一言入力
            /// </summary>
            INPUT_USER_COMMENT,
            /// <summary>
            /// 一言確認
            /// </summary>
            INPUT_USER_COMMENT_CONFIRM,
            /// <summary>
            /// 伝言履歴
            /// </summary>
            MESSAGE_LIST,
            /// <summary>
            /// 対戦歴
            /// </summary>
            HISTORY,
            /// <summary>
            /// パスコード発行
            /// </summary>
            DISPLAY_PASSCODE,
            /// <summary>
            /// SNS連動
            /// </summary>
            SNS_LINK,
            /// <summary>
            /// SNS連動解除
            /// </summary>
            SNS_UNLINK,
            /// <summary>
            /// 機種変更
            /// </summary>
            CHANGE_DEVICE,
            /// <summary>
            /// 予期せぬエラー
            /// </summary>
            EXCEPTION,
            /// <summary>
            /// ガチャ確認
            /// </summary>
            GACHA_CONFIRM,
            /// <summary>
            /// ユーザーID複製
            /// </summary>
            USER_ID_COPY,
            /// <summary>
            /// カード所持数
            /// </summary>
            CARD_HAVE_COUNT,
            /// <summary>
            /// クリップボードコピー
            /// </summary>
            CLIPBOARD_COPY,
            /// <summary>
            /// 対戦相手検索
            /// </summary>
            SEARCH_OPPONENT,
            /// <summary>
            /// キャッシュクリア
            /// </summary>
            CLEAR_CACHE,
            /// <summary>
            /// 不要キャッシュクリア
            /// </summary>
            CLEAR_CACHE_UNUSED,
            /// <summary>
            /// 起動時キャッシュクリア
            /// </summary>
            CLEAR_CACHE_ON_NEXT_LAUNCH,
            /// <summary>
            /// アセットバンドル更新
            /// </summary>
            ASSET_MODIFIED,
            /// <summary>
            /// 王座戦終了
            /// </summary>
            CLEAR_COLOSSEUM,
            /// <summary>
            /// ランク限定イベント
            /// </summary>
            CLASS_LIMITED_EVENT,
            /// <summary>
            /// エラー
            /// </summary>
            ERROR,
            /// <summary>
            /// お問い合わせ送信完了
            /// </summary>
            PROBLEM_REPORT,
            /// <summary>
            /// デッキ編成規定
            /// </summary>
            DECK_RULE,
            /// <summary>
            /// 交換不可
            /// </summary>
            CHANGE_NOT,
            /// <summary>
            /// 交換完了
            /// </summary>
            BUY_SHOP_ITEM,
            /// <summary>
            /// カード交換
            /// </summary>
            CHANGE_CARD,
            /// <summary>
            /// 進化素材交換
            /// </summary>
            CHANGE_EVOITEM,
            /// <summary>
            /// ミッション変更
            /// </summary>
            MISSION_CHANGE,
            /// <summary>
            /// ミッション報酬獲得
            /// </summary>
            MISSION_GET_REWARD,
            /// <summary>
            /// ミッション期間外
            /// </summary>
            MISSION_OUT_OF_SCHEDULE,
            /// <summary>
            /// イベント交換
            /// </summary>
            CHANGE_EVENT,
            /// <summary>
            /// イベント交換不可
            /// </summary>
            CHANGE_EVENT_UNAVAILABLE,
            /// <summary>
            /// 受取一括実行
            /// </summary>
            GIFT_RECEIVE_ALL,
            /// <summary>
            /// デッキ保存
            /// </summary>
            DECK_SAVE,
            /// <summary>
            /// コメント変更
            /// </summary>
            STOCK_DECK_COMMENT_CHANGE,
            /// <summary>
            /// デッキ読込
            /// </summary>
            STOCK_DECK_READ,
            /// <summary>
            /// 支援
            /// </summary>
            SUPPORT,
            /// <summary>
            /// 購入完了
            /// </summary>
            PURCHASE_COMPLETED,
            /// <summary>
            /// お気に入り駒選択
            /// </summary>
            SELECT_FAVORITE,
            /// <summary>
            /// AI対戦中
            /// </summary>
            PVP_PENALTY_NOW,
            /// <summary>
            /// AI対戦終了
            /// </summary>
            PVP_PENALTY_COMPLETE,
            /// <summary>
            /// 戦歴対戦タイトル
            /// </summary>
            EXIST_UNCOMPLETE_BATTLE,
            /// <summary>
            /// スタンプ獲得方法
            /// </summary>
            HOWTOGET_STAMP,
            /// <summary>
            /// スタンプ設定解除
            /// </summary>
            CHANGE_STAMP_OTHERPAGE,
            /// <summary>
            /// スタンプ設定解除
            /// </summary>
            CHANGE_STAMP_SAMEPAGE,
            /// <summary>
            /// スタンプ設定
            /// </summary>
            STAMP_SETTINGS,
            /// <summary>
            /// 塔
            /// </summary>
            TOWER,
            /// <summary>
            /// 推奨RANK外
            /// </summary>
            RECOMMEND_ENTRY_RANK,
            /// <summary>
            /// ガチャの見出し
            /// </summary>
            GACHA,
            /// <summary>
            /// These last three members have no summary; their texts at the end of titles contain
            /// no format slot, so the looked-up string can be shown as it is.
            /// </summary>
            EVENT_NOTIFICATION,
            BATTLE_JOIN,
            BATTLE_PASSWORD_INPUT,
        }

        /// <summary>
        /// Title text for each Title value, listed in enum order. USER_ID_COPY and CLIPBOARD_COPY
        /// map to null, so EnumToTitle returns null for them instead of throwing, and
        /// GetAllTitleString includes those nulls. SHORT_EVENTCOIN, EVOLUTION_CONFIRM, SNS_LINK and
        /// SNS_UNLINK contain a {0} slot; passing the SNS_LINK text and "X" to string.Format gives
        /// "X綁定". Repeating a key makes the collection initializer's Add throw ArgumentException
        /// during static initialization.
        /// </summary>
        private static readonly Dictionary<Title, string> titles = new Dictionary<Title, string>
        {
            {Title.INFO, "公告"},
            {Title.PUSH_TOKEN, "取得DEVICE TOKEN"},
            {Title.STAR_PIECE, "星石"},
            {Title.RECOVERY_STAMINA, "體力回復"},
            {Title.SHORT_STORAGE, "容量不足"},
            {Title.ACCOUNT_BAN, "帳戶停權"},
            {Title.MAINTENANCE, "維護中"},
            {Title.SESSION, "SESSION"},
            {Title.DOWNLOAD_ERROR, "下載錯誤"},
            {Title.APP_UPDATE, "更新通知"},
            {Title.SHORT_GOLD, "金幣不足"},
            {Title.SHORT_EVENTCOIN, "{0}不足"},
            {Title.DEACTIVE_EVENT, "活動"},
            {Title.SHORT_STAMINA, "體力不足"},
            {Title.BATTLE, "戰鬥"},
            {Title.POWER_UP, "強化"},
            {Title.POWER_UP_CONFIRM, "強化確認"},
            {Title.POWER_UP_SKILL, "技能強化"},
            {Title.EVOLUTION, "進化"},
            {Title.EVOLUTION_CONFIRM, "{0}確認"},
            {Title.SELL, "販售"},
            {Title.SELL_CONFIRM, "販售確認"},
            {Title.SELL_COMPLETE, "販售完畢"},
            {Title.SALE_EVO_ITEM, "進化道具販售"},
            {Title.SALE_OUT_OF_SCHEDULE, "販售期間外"},
            {Title.SALE_ENTER, "販售開始"},
            {Title.DECK_EDIT_AUTO, "自動編成"},
            {Title.DECK_EDIT, "編組"},
            {Title.CHANGE_LEADER, "隊長變更"},
            {Title.UNAVAILABLE_ITEM, "無法使用"},
            {Title.ADD_CARD_BOX, "棋箱擴張"},
            {Title.FRIEND_DELETE, "戰友解除"},
            {Title.FRIEND, "戰友"},
            {Title.FRIEND_INTRODUCE, "朋友招待"},
            {Title.FRIEND_INTRODUCE_CODE, "介紹碼"},
            {Title.USER_NAME_INPUT, "暱稱輸入"},
            {Title.USER_NAME_CONFIRM, "暱稱確認"},
            {Title.DECK_NAME_INPUT, "編組名稱變更"},
            {Title.CHANGE_SUCCESS, "變更完畢"},
            {Title.CHANGE_FAILURE, "變更失敗"},
            {Title.INPUT_USER_COMMENT, "輸入自我介紹"},
            {Title.INPUT_USER_COMMENT_CONFIRM, "自我介紹確認"},
            {Title.MESSAGE_LIST, "訊息履歷"},
            {Title.HISTORY, "戰歷"},
            {Title.DISPLAY_PASSCODE, "發行繼承碼"},
            {Title.SNS_LINK, "{0}綁定"},
            {Title.SNS_UNLINK, "{0}綁定解除"},
            {Title.CHANGE_DEVICE, "資料繼承"},
            {Title.EXCEPTION, "無法預期的錯誤"},
            {Title.GACHA_CONFIRM, "轉蛋確認"},
            {Title.USER_ID_COPY, null},
            {Title.CARD_HAVE_COUNT, "棋子數量"},
            {Title.CLIPBOARD_COPY, null},
            {Title.SEARCH_OPPONENT, "對戰對手搜尋"},
            {Title.CLEAR_CACHE, "清除所有暫存檔"},
            {Title.CLEAR_CACHE_UNUSED, "清出多餘的暫存檔"},
            {Title.CLEAR_CACHE_ON_NEXT_LAUNCH, "暫存清除確認"},
            {Title.ASSET_MODIFIED, "資源包更新"},
            {Title.CLEAR_COLOSSEUM, "已獲得報酬"},
            {Title.CLASS_LIMITED_EVENT, "階級限定活動"},
            {Title.ERROR, "錯誤"},
            {Title.PROBLEM_REPORT, "報告完畢"},
            {Title.DECK_RULE, "編組規則"},
            {Title.CHANGE_NOT, "無法交換"},
            {Title.BUY_SHOP_ITEM, "交換完畢"},
            {Title.CHANGE_CARD, "棋子交換"},
            {Title.CHANGE_EVOITEM, "進化道具交換"},
            {Title.MISSION_CHANGE, "任務變更"},
            {Title.MISSION_GET_REWARD, "獲得任務獎勵!"},
            {Title.MISSION_OUT_OF_SCHEDULE, "期限結束"},
            {Title.CHANGE_EVENT, "活動交換"},
            {Title.CHANGE_EVENT_UNAVAILABLE, "無法交換"},
            {Title.GIFT_RECEIVE_ALL, "全部接收"},
            {Title.DECK_SAVE, "編組保存"},
            {Title.STOCK_DECK_COMMENT_CHANGE, "註解變更"},
            {Title.STOCK_DECK_READ, "讀取編組"},
            {Title.SUPPORT, "支援"},
            {Title.PURCHASE_COMPLETED, "完成購買"},
            {Title.SELECT_FAVORITE, "選擇喜愛的棋子"},
            {Title.PVP_PENALTY_NOW, "AI對戰中"},
            {Title.PVP_PENALTY_COMPLETE, "AI對戰結束"},
            {Title.EXIST_UNCOMPLETE_BATTLE, "戰鬥"},
            {Title.HOWTOGET_STAMP, "獲得方式"},
            {Title.CHANGE_STAMP_OTHERPAGE, "貼圖設定解除"},
            {Title.CHANGE_STAMP_SAMEPAGE, "貼圖設定解除確認"},
            {Title.STAMP_SETTINGS, "貼圖設定"},
            {Title.TOWER, "塔"},
            {Title.RECOMMEND_ENTRY_RANK, "推薦RANK外"},
            {Title.GACHA, "轉蛋"},
            {Title.EVENT_NOTIFICATION, "活動棋子通知"},
            {Title.BATTLE_JOIN, "參加"},
            {Title.BATTLE_PASSWORD_INPUT, "密碼"},
        };

        /// <summary>
        /// Keys for the messages table, numbered implicitly from 0 like Title, so default(Message)
        /// is FINISHED_BETA. Several names also exist in Title, such as SHORT_STORAGE and
        /// APP_UPDATE, but the enums are separate types with separate tables. The body text for
        /// such a name is therefore not its title text: the SHORT_STORAGE title is a short heading,
        /// while the body asks the user to delete files and restart.
        /// </summary>
        public enum Message
        {
            /// <summary>
            /// β版終了
            /// </summary>
            FINISHED_BETA,
            /// <summary>
            /// 確認ダイアログ表示判定
            /// </summary>
            CONFIRM_APP_QUIT,
            /// <summary>
            /// スターピース切れ表示
            /// </summary>
            SHORT_STAR_PIECE,
            /// <summary>
            /// スターピース切れ表示
            /// </summary>
            SHORT_STAR_PIECE_DISABLED,
            /// <summary>
            /// スタミナ満タン表示
            /// </summary>
            ALREADY_MAX_STAMINA,
            /// <summary>
            /// ページなし（404）
            /// </summary>
            NOT_FOUND,
            /// <summary>
            /// 記憶装置不足
            /// </summary>
            SHORT_STORAGE,
            /// <summary>
            /// 正式版リリース告知
            /// </summary>
            APP_FIRST_OFFICIAL_UPDATE,
            /// <summary>
            /// アプリケーション更新（旧初回リリース案内、現機能追加告知）
            /// </summary>
            APP_UPDATE,
            /// <summary>
            /// ゴールド不足
            /// </summary>
            SHORT_GOLD,
            /// <summary>
            /// イベントコイン不足の場合のガチャ
            /// </summary>
            SHORT_EVENTCOIN_GACHA,
            /// <summary>
            /// イベント非開放中
            /// </summary>
            DEACTIVE_EVENT,
            /// <summary>
            /// スタミナ不足
            /// </summary>
            SHORT_STAMINA,
            /// <summary>
            /// オポネントがいない
            /// </summary>
            EMPTY_OPPONENT,
            /// <summary>
            /// オポネントが非ログイン
            /// </summary>
            OFFLINE_OPPONENT,
            /// <summary>
            /// 素質がすべてMAX
            /// </summary>
            POWER_UP_MAX_LEVEL_ALREADY,
            /// <summary>
            /// 指定カードが強化タイプであることを明示し、何も処理しない
            /// </summary>
            POWER_UP_REINFORCE_TYPE,
            /// <summary>
            /// Has no summary; its text has no format slot and can be shown without arguments.
            /// </summary>
            POWER_UP_MAX_LEVEL_AFTER,
            /// <summary>
            /// Aランクカードを含むかのチェック用
            /// </summary>
            POWER_UP_A_RANK_NORMAL_CARDS,
            /// <summary>
            /// 素材の追加上限に対する表示用
            /// </summary>
            CANT_POWER_UP_FOR_TOO_MANY,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CANT_POWER_UP_FOR_LEADER_CARD,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CANT_POWER_UP_FOR_FAVORITE_CARD,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CANT_POWER_UP_FOR_DECK_CREATE,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CANT_POWER_UP_FOR_TARGET,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CANT_POWER_UP_FOR_PROTECTED_MATERIAL,
            /// <summary>
            /// 効果量0の強化素材を指定しようとした事を通知する用
            /// </summary>
            CANT_POWER_UP_USELESS,
            /// <summary>
            /// 強化前確認ビュー表示用（キャラクター名等を表示する）
            /// </summary>
            CONFIRM_POWER_UP_STATE_CHECK,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CONFIRM_POWER_UP_MAX_PRIMARY_SKILL_RATE,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CONFIRM_POWER_UP_MAX_SECONDARY_SKILL_RATE,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CONFIRM_POWER_UP_MAX_PRIMARY_SKILL,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CONFIRM_POWER_UP_MAX_SECONDARY_SKILL,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CONFIRM_POWER_UP_USING_DECK,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CONFIRM_POWER_UP_USING_HELPER,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CONFIRM_POWER_UP_HAS_PULS,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CONFIRM_POWER_UP_ALREADY_OVERFLOW_HP_PLUS,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CONFIRM_POWER_UP_ALREADY_OVERFLOW_ATK_PLUS,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CONFIRM_POWER_UP_OVERFLOW_HP_PLUS,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CONFIRM_POWER_UP_OVERFLOW_ATK_PLUS,
            /// <summary>
            /// 進化選択前確認ビュー（キャラクター名等を表示する）
            /// </summary>
            CONFIRM_EVOLUTION,
            /// <summary>
            /// 進化不可であることを明示
            /// </summary>
            CANT_EVOLUTION,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CANT_EVOLUTION_FOR_TARGET,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CANT_EVOLUTION_FOR_MISMATCH_ITEM,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CANT_EVOLUTION_FOR_TOO_MANY_ITEM,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CANT_EVOLUTION_FOR_LEADER_CARD,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CANT_EVOLUTION_FOR_FAVORITE_CARD,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CANT_EVOLUTION_FOR_CREATE_DECK,
            /// <summary>
            /// 素材に指定不可であることを明示
            /// </summary>
            CANT_EVOLUTION_FOR_PROTECT,
            /// <summary>
            /// Its text takes two arguments. {0} sits on its own first line, and {1} goes inside
            /// the question below it. With only one argument, string.Format throws FormatException,
            /// because the text refers to index 1.
            /// </summary>
            EVOLUTION_STATE_CHECK,
            /// <summary>
            /// Its text has a single {0} slot inside the sentence; the EVOLUTION_USING_HELPER and
            /// EVOLUTION_HAS_PLUS texts that follow have none.
            /// </summary>
            EVOLUTION_USING_DECK,
            EVOLUTION_USING_HELPER,
            EVOLUTION_HAS_PLUS,
            /// <summary>
            /// One slot for the per-sale limit. Formatting the text with 20 gives "一次最多可以賣出20個。",
            /// with the number in place of {0}.
            /// </summary>
            CANT_SALE_FOR_TOO_MANY,
            /// <summary>
            /// Takes {0} in the sentence; the favorite, create-deck and protect variants after it
            /// take no arguments.
            /// </summary>
            CANT_SALE_FOR_LEADER_CARD,
            CANT_SALE_FOR_FAVORITE_CARD,
            CANT_SALE_FOR_CREATE_DECK,
            CANT_SALE_FOR_PROTECT,
            /// <summary>
            /// No slot; shown as is when nothing has been selected.
            /// </summary>
            CANT_SALE_FOR_EMPTY,
            /// <summary>
            /// Like EVOLUTION_STATE_CHECK, {0} fills an entire first line above a fixed question,
            /// so a multi-line argument pushes the question further down.
            /// </summary>
            SALE_CARD_STATE_CHECK,
            SALE_CARD,
            INCLUDE_A_RANK_NORMAL_CARDS_SALE,
            /// <summary>
            /// Four slots in text order: {0} and {1} come before the count word, then {2} for gold
            /// and {3} for the second currency. All four arguments are needed, or string.Format
            /// throws FormatException.
            /// </summary>
            CARD_SALE_AFTER,
            INVALID_INPUT_EVO_ITEM,
            /// <summary>
            /// Three slots: {0} and {1} before the count word, then {2} as the gold total. This is
            /// one argument fewer than CARD_SALE_AFTER, which also reports a second currency.
            /// </summary>
            SALE_EVOLUTION_ITEM_RESULT,
            /// <summary>
            /// 自動編成確認
            /// </summary>
            AUTO_DECK_CONFIRM,
            /// <summary>
            /// This member and the AUTO_DECK_FAILURE members after it have texts with no format
            /// slot. The numeric conditions, 10 of one attribute for the GOD, EVIL and DRAGON texts
            /// and 4 of each for DECK_NOT_ENOUGH, are written into the text itself, so changing a
            /// rule means editing the string.
            /// </summary>
            AUTO_DECK_FAILURE_HAVE_CARDS,
            AUTO_DECK_FAILURE_COST_OVER,
            AUTO_DECK_FAILURE_GOD_NOT_ENOUGH,
            AUTO_DECK_FAILURE_EVIL_NOT_ENOUGH,
            AUTO_DECK_FAILURE_DRAGON_NOT_ENOUGH,
            AUTO_DECK_FAILURE_DECK_NOT_ENOUGH,
            AUTO_DECK_FAILURE_BEST_EFFORT_BUT_ERROR,
            AUTO_DECK_FAILURE_FOR_ALREADY_SELETED,
            /// <summary>
            /// One slot, {0}, which names what will be cleared; it is followed by a line break and
            /// a fixed question.
            /// </summary>
            REMOVE_DECK_CONFIRM,
            INVALID_DECK_NO,
            /// <summary>
            /// COST_MAX and BUSY have no slot. SAME_CARD_LIMIT, FULL and SHORT_CARD each take one
            /// number as {0}.
            /// </summary>
            CANT_EDIT_DECK_REASON_COST_MAX,
            CANT_EDIT_DECK_REASON_BUSY,
            CANT_EDIT_DECK_REASON_SAME_CARD_LIMIT,
            /// <summary>
            /// {0} is the count already chosen. Formatting with 12 gives "已選擇12個。" followed by a
            /// line break and the fixed refusal.
            /// </summary>
            CANT_EDIT_DECK_REASON_FULL,
            CANT_EDIT_DECK_REASON_SHORT_CARD,
            INCOMPLETE_DECK_REASON_COSTOVER,
            CANT_CHANGE_LEADER,
            UNAVAILABLE_ITEM,
            /// <summary>
            /// One slot, {0}, for the star-piece cost. The RECOVERY_STAMINA_CONFIRM text after it
            /// also takes one cost as {0}.
            /// </summary>
            RECOVERY_STAMINA_FOR_BATTLE_CONFIRM,
            RECOVERY_STAMINA_CONFIRM,
            /// <summary>
            /// Seven slots, {0} through {6}, in this order: the star pieces spent, the total
            /// capacity added, the amount added per box, then the current and maximum counts for
            /// the first box and then the second. A shorter argument list makes string.Format throw
            /// FormatException.
            /// </summary>
            ADD_CARD_BOX_CONFIRM,
            /// <summary>
            /// Two slots: {0} is the star-piece cost and {1} the current holding, shown in
            /// parentheses on the next line.
            /// </summary>
            CONTINUE_GAME_CONFIRM,
            RECOVERY_STAMINA,
            ADD_CARD_BOX,
            CONTINUE_GAME,
            /// <summary>
            /// Fixed text with no slot, unlike SPECIAL_PACK_PURCHASED below, which puts its single
            /// argument in {0}.
            /// </summary>
            STAR_PIECE_PURCHASED,
            SPECIAL_PACK_PURCHASED,
            RECOVERY_PURCHASE_SUCCESS,
            REMAINING_PURCHASED_RECEIPT_INVALID,
            REMAINING_PURCHASED_RECEIPT_CONFIRM,
            FRIEND_DELETE,
            /// <summary>
            /// FRIEND_DELETE_RESULT, FRIEND_AGREE_RESULT and FRIEND_DISAGREE_RESULT each take one
            /// argument as {0}. The other FRIEND_ members have no slots.
            /// </summary>
            FRIEND_DELETE_RESULT,
            FRIEND_APPLY_SUCCESS,
            FRIEND_APPLY_MAX,
            FRIEND_AGREE_MAX,
            FRIEND_REQUEST_EMPTY,
            FRIEND_AGREE_RESULT,
            FRIEND_DISAGREE_RESULT,
            FRIEND_INTRODUCE_COPY,
            SEND_INTRODUCE_CODE,
            /// <summary>
            /// USER_NAME_INPUT_NEW and USER_NAME_INPUT_FIRST have the 8-character limit written
            /// into the text. INPUT_USER_COMMENT instead takes its limit as {0}.
            /// </summary>
            USER_NAME_INPUT_NEW,
            USER_NAME_INPUT_FIRST,
            /// <summary>
            /// {0} is wrapped in double quotes on the first line, escaped as \" in the C# literal.
            /// </summary>
            USER_NAME_CONFIRM,
            DECK_NAME_INPUT,
            CHANGE_USER_NAME_SUCCESS,
            INPUT_USER_COMMENT,
            INPUT_USER_COMMENT_CONFIRM,
            CHANGE_USER_COMMENT_SUCCESS,
            MESSAGE_LIST_EMPTY,
            HISTORY_EMPTY,
            CONFIRM_SNS_LINK,
            CONFIRM_SNS_UNLINK,
            FACEBOOK_LINK,
            TWITTER_LINK,
            SNS_LINK_COMPLETED,
            SNS_UNLINK_COMPLETED,
            CANT_SNS_LINK_FOR_ALREADY,
            RECOVERY_QUEST,
            CONFIRM_DISPOSE_QUEST,
            /// <summary>
            /// Two slots on separate lines: {0} is the version the suspended match ran on and {1}
            /// the current version.
            /// </summary>
            RECOVERY_QUEST_FAILED,
            /// <summary>
            /// コンティニュー用メッセージ
            /// </summary>
            RECOVERY_CLASS_MATCH,
            /// <summary>
            /// 自動リタイア
            /// </summary>
            AUTO_BATTLE_END,
            RECOVERY_PVP_CONFIRM,
            /// <summary>
            /// {0} follows the fixed question on a new line.
            /// </summary>
            DEBUG_CONFIRM,
            PREMIUM_GACHA_CONFIRM,
            LILIA_GACHA_CONFIRM,
            GOLD_GACHA_CONFIRM,
            OTHELLOTO_GACHA_CONFIRM,
            /// <summary>
            /// {0} and {1} sit next to each other with nothing between them, so any spacing must
            /// come from the arguments.
            /// </summary>
            EVENTCOIN_GACHA_CONFIRM,
            USER_ID_COPY,
            /// <summary>
            /// Five slots: {0} is a name in the first sentence, and {1} to {4} are current/maximum
            /// pairs for the two boxes, the same layout as the last four slots of
            /// ADD_CARD_BOX_CONFIRM.
            /// </summary>
            MAX_BOX_SLOT,
            CLIPBOARD_COPY,
            CANNOT_SEARCH_OWN_ID,
            /// <summary>
            /// CLEAR_CACHE through CLEAR_CACHE_ON_NEXT_LAUNCH are fixed multi-line texts with no
            /// slots, split with \n.
            /// </summary>
            CLEAR_CACHE,
            CLEAR_CACHE_CONFIRMATION,
            CLEAR_CACHE_UNUSED,
            CLEAR_CACHE_ON_NEXT_LAUNCH,
            ASSET_MODIFIED,
            ASSET_DOWNLOAD_ERROR,
            /// <summary>
            /// The four ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR texts have the same first line and
            /// differ only in the second, and none takes arguments.
            /// </summary>
            ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR1,
            ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR2,
            ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR3,
            ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR4,
            AREA_LIMIT,
            CLEAR_COLOSSEUM,
            SHORT_CLASS_ID,
            CHANGE_DEVICE_FLOW_ERROR,
            CHANGE_DEVICE_MAX,
            /// <summary>
            /// The only one of the four CHANGE_DEVICE texts with a slot: {0} is the remaining
            /// transfer count.
            /// </summary>
            CHANGE_DEVICE_REST,
            CHANGE_DEVICE_NO_LIMIT,
            RECOVERY_PURCHASE_CONFIRM,
            UNCOMPLETE_PURCHASE_SYNC,
            PROBLEM_REPORT_SUCCESS,
            CONFIRM_MAIL_APP,
            PURCHASE_SHORT_REVERSE_COIN,
            /// <summary>
            /// Slots are out of order: {2} comes first, then {0}{1}. Arguments are still passed by
            /// index, so the second argument lands in {1} and the third in {2}.
            /// </summary>
            BUY_CARD,
            BUY_EVOITEM,
            /// <summary>
            /// Also reversed: {1} appears before {0}, so formatting with ("A", "B") puts B first
            /// and A after it.
            /// </summary>
            BUY_COIN,
            PURCHASE_SALE_ERROR,
            PURCHASE_SALE_ENTER,
            MISSION_CHANGE,
            MISSION_GET_REWARD,
            MISSION_OUT_OF_SCHEDULE,
            /// <summary>
            /// Reversed like BUY_COIN: {1} is the amount, placed before {0}.
            /// </summary>
            PURCHASED_EVENT,
            PURCHASED_EVENT_ALREADY_EXCHANGED,
            PURCHASED_EVENT_OUT_OF_SCHEDULE,
            /// <summary>
            /// One slot, {0}, for the maximum number received at once.
            /// </summary>
            GIFT_RECEIVEALL_CONFIRM,
            STOCK_DECK_MAX,
            STOCK_DECK_ALL_FAVORITE,
            STOCK_DECK_SAVE_POSSIBLE,
            STOCK_DECK_SAVED,
            STOCK_DECK_COMMENT_CHANGE,
            /// <summary>
            /// Three slots in the order {2}, {0}, {1}. Formatting with ("A", "B", "C") produces C
            /// first, then A and B.
            /// </summary>
            STOCK_DECK_READ,
            STOCK_DECK_DELETE,
            PURCHASE_SHORT_BATTLE_COIN,
            /// <summary>
            /// Reversed: {1} is the class requirement and appears before {0}, the item.
            /// </summary>
            PURCHASE_NOT_REACH_CLASS,
            SALE_FROM_CARD_BOX,
            SALE_OVER_A_RANK_NORMAL_CARD,
            PURCHASE_UNINTERRUPTED,
            SHORT_FAVORITE_SELECTED,
            CANT_FAVORITE_FOR_TOO_MANY,
            /// <summary>
            /// Holds an inline &lt;font color=…&gt; tag around {0}. Braces are the only characters
            /// string.Format treats specially, so the tag passes through formatting unchanged.
            /// </summary>
            PVP_PENALTY_NOW,
            PVP_PENALTY_COMPLETE,
            EXIST_UNCOMPLETE_BATTLE,
            PVP_PENALTY_BATTLE_AI,
            PVP_CUP_TODAY_BATTLE_LIMIT,
            PVP_CUP_NO_BATTLE_AVAILABLE,
            /// <summary>
            /// The whole text is "{0}", so after formatting it equals the argument's string.
            /// </summary>
            HOWTOGET_STAMP,
            /// <summary>
            /// {0} appears twice and {1} once, so two arguments are enough. Formatting with (2, 3)
            /// fills both page mentions of {0} with 2 and the target page with 3.
            /// </summary>
            CHANGE_STAMP_OTHERPAGE,
            CHANGE_STAMP_SAMEPAGE,
            /// <summary>
            /// One slot, {0}, for the maximum selection, with no closing punctuation.
            /// </summary>
            SELECT_AT_ONCE,
            NO_ERROR,
            /// <summary>
            /// 塔クリア
            /// </summary>
            CLEAR_TOWER_FLOOR,
            /// <summary>
            /// 次のフロア
            /// </summary>
            NEXT_POSSIBLE_STAGE,
            /// <summary>
            /// 塔入会限定
            /// </summary>
            CLASS_LIMITED_TOWER,
            /// <summary>
            /// ドリームガチャ
            /// </summary>
            DREAM_GACHA_LIMITED,
            /// <summary>
            /// One slot, {0}, for the remaining registrations, shown in parentheses.
            /// </summary>
            EVENT_NOTIFICATION_REGISTER,
            EVENT_NOTIFICATION_REGISTER_WARNING,
            /// <summary>
            /// Two slots: {0} is the maximum and {1} the current registration count, on separate
            /// lines.
            /// </summary>
            EVENT_NOTIFICATION_REACH_LIMIT,
            BATTLE_JOIN_FREE,
            /// <summary>
            /// {0} is the coin count inside a font tag and {1} is the name; the second note line
            /// applies only to this coin variant.
            /// </summary>
            BATTLE_JOIN_COIN,
            BATTLE_PASSWORD_INPUT,
            BATTLE_PASSWORD_RETRY,
        }

        /// <summary>
        /// Body text for each Message value. Entries are not always in enum order (the
        /// CONFIRM_POWER_UP and AUTO_DECK_FAILURE groups are shuffled), which does not affect
        /// lookups but does affect the order GetAllMessageString returns. Slots may be skipped in
        /// text order or repeated. Any literal brace added to a text would need doubling as {{ or
        /// }} once the text goes through string.Format.
        /// </summary>
        private static readonly Dictionary<Message, string> messages = new Dictionary<Message, string>
        {
            {Message.FINISHED_BETA, "Beta測試期間已結束。\n敬請耐心等候正式上線。\n記得前往官方FB粉絲團或官方網站查看最新資訊喔！"},
            {Message.CONFIRM_APP_QUIT, "確定要結束遊戲嗎？"},
            {Message.SHORT_STAR_PIECE, "不足{0}個星石。\n要前往購買嗎？"},
            {Message.SHORT_STAR_PIECE_DISABLED, "不足{0}個星石。"},
            {Message.ALREADY_MAX_STAMINA, "已達體力上限。"},
            {Message.NOT_FOUND, "無法找到頁面。建議確認網路連線。"},
            {Message.SHORT_STORAGE, "檔案空間不足。\n請刪除不必要的檔案後嘗試再次啟動。"},
            {Message.APP_FIRST_OFFICIAL_UPDATE, "「{0}」正式版已上線。\n請前往App的商店頁面下載最新版本。"},
            {Message.APP_UPDATE, "「{0}」\n已更新。\n請前往App商店頁面\n下載最新版本({1})。\n\n※目前所使用的版本為\n{2}。"},
            {Message.SHORT_GOLD, "{0}金幣不足。要前往販賣棋子嗎？"},
            {Message.SHORT_EVENTCOIN_GACHA, "{0}不足、無法使用轉蛋機。"},
            {Message.DEACTIVE_EVENT, "{0}目前未開放。"},
            {Message.SHORT_STAMINA, "最大體力不足無法進行對戰。需要{0}。"},
            {Message.EMPTY_OPPONENT, "找不到對戰玩家。"},
            {Message.OFFLINE_OPPONENT, "{0}目前不在線上。"},
            {Message.POWER_UP_MAX_LEVEL_ALREADY, "所有素質已達MAX。"},
            {Message.POWER_UP_REINFORCE_TYPE, "無法強化為強化印記的角色。"},
            {Message.POWER_UP_MAX_LEVEL_AFTER, "所有素質已達MAX。"},
            {Message.POWER_UP_A_RANK_NORMAL_CARDS, "素材中包含了A級以上的一般棋。確定繼續進行強化？"},
            {Message.CANT_POWER_UP_FOR_TOO_MANY, "最多可選擇{0}個。"},
            {Message.CANT_POWER_UP_FOR_LEADER_CARD, "在{0}作為隊長設定中因此無法作為強化用素材。"},
            {Message.CANT_POWER_UP_FOR_FAVORITE_CARD, "設為最愛的棋子無法作為強化用素材。"},
            {Message.CANT_POWER_UP_FOR_DECK_CREATE, "將會導致無法完成至少一個編組時不能選為強化用素材。"},
            {Message.CANT_POWER_UP_FOR_TARGET, "這是要強化的棋子。"},
            {Message.CANT_POWER_UP_FOR_PROTECTED_MATERIAL, "設定保護的棋子無法作為強化用素材。"},
            {Message.CANT_POWER_UP_USELESS, "由於下列理由無法選擇。\n{0}"},
            {Message.CONFIRM_POWER_UP_STATE_CHECK, "{0}\n確定要作為強化用素材？"},
            {Message.CONFIRM_POWER_UP_USING_HELPER, "設定為協力者角色中。"},
            {Message.CONFIRM_POWER_UP_USING_DECK, "在{0}使用中。"},
            {Message.CONFIRM_POWER_UP_MAX_PRIMARY_SKILL, "技能Lv已為MAX。"},
            {Message.CONFIRM_POWER_UP_MAX_SECONDARY_SKILL, "連繫技能Lv已為MAX。"},
            {Message.CONFIRM_POWER_UP_MAX_PRIMARY_SKILL_RATE, "技能Lv提升機率已為100%。"},
            {Message.CONFIRM_POWER_UP_MAX_SECONDARY_SKILL_RATE, "連繫技能Lv提升機率已為100%。"},
            {Message.CONFIRM_POWER_UP_HAS_PULS, "這顆棋子附有追加值。"},
            {Message.CONFIRM_POWER_UP_ALREADY_OVERFLOW_HP_PLUS, "HP追加值已為MAX。"},
            {Message.CONFIRM_POWER_UP_ALREADY_OVERFLOW_ATK_PLUS, "ATK追加值已為MAX。"},
            {Message.CONFIRM_POWER_UP_OVERFLOW_HP_PLUS, "HP追加值已超過最大值{0}。"},
            {Message.CONFIRM_POWER_UP_OVERFLOW_ATK_PLUS, "ATK追加值已超過最大值{0}。"},
            {Message.CONFIRM_EVOLUTION, "確定將{0}{2}為{1}嗎？"},
            {Message.CANT_EVOLUTION, "這個棋子無法進化。"},
            {Message.CANT_EVOLUTION_FOR_TARGET, "此為進化對象。"},
            {Message.CANT_EVOLUTION_FOR_TOO_MANY_ITEM, "最多可選{0}個。"},
            {Message.CANT_EVOLUTION_FOR_MISMATCH_ITEM, "無法作為進化素材。"},
            {Message.CANT_EVOLUTION_FOR_LEADER_CARD, "在{0}作為隊長中無法作為進化素材。"},
            {Message.CANT_EVOLUTION_FOR_FAVORITE_CARD, "設為最愛的棋子無法作為強化用素材。"},
            {Message.CANT_EVOLUTION_FOR_CREATE_DECK, "將會導致無法完成至少一個編組時不能選為進化用素材。"},
            {Message.CANT_EVOLUTION_FOR_PROTECT, "設定保護的棋子無法作為進化用素材。"},
            {Message.EVOLUTION_STATE_CHECK, "{0}\n確定要作為{1}的素材嗎？"},
            {Message.EVOLUTION_USING_DECK, "在{0}使用中。"},
            {Message.EVOLUTION_USING_HELPER, "設定為協力者角色中。"},
            {Message.EVOLUTION_HAS_PLUS, "這顆棋子附有追加值。"},
            {Message.CANT_SALE_FOR_TOO_MANY, "一次最多可以賣出{0}個。"},
            {Message.CANT_SALE_FOR_LEADER_CARD, "在{0}作為隊長使用中無法賣出。"},
            {Message.CANT_SALE_FOR_FAVORITE_CARD, "設為最愛的棋子無法賣出。"},
            {Message.CANT_SALE_FOR_CREATE_DECK, "將會導致無法完成至少一個編組時不能販賣。"},
            {Message.CANT_SALE_FOR_PROTECT, "設定保護的棋子無法賣出。"},
            {Message.CANT_SALE_FOR_EMPTY, "請選擇棋子。"},
            {Message.SALE_CARD_STATE_CHECK, "{0}\n確定要賣出嗎？"},
            {Message.SALE_CARD, "真的確定要賣出嗎？"},
            {Message.INCLUDE_A_RANK_NORMAL_CARDS_SALE, "包含了A級以上的一般棋。確定繼續進行販賣？"},
            {Message.CARD_SALE_AFTER, "{0}{1}名、以合計{2}金幣與{3}逆轉幣賣出了。"},
            {Message.INVALID_INPUT_EVO_ITEM, "請輸入持有數以下的數字。"},
            {Message.SALE_EVOLUTION_ITEM_RESULT, "{0}{1}個、以合計{2}金幣賣出了。"},
            {Message.AUTO_DECK_CONFIRM, "在限制Cost之內、自動編成最佳化HP與ATK的編組。\n※不考慮技能"},
            {Message.AUTO_DECK_FAILURE_COST_OVER, "剩餘的Cost無法組成編組。"},
            {Message.AUTO_DECK_FAILURE_HAVE_CARDS, "持有的棋子數量無法組成編組。"},
            {Message.AUTO_DECK_FAILURE_GOD_NOT_ENOUGH, "神編組為包含10名以上神屬性角色的編組。當持有的神屬性角色未滿10名時無法選擇。"},
            {Message.AUTO_DECK_FAILURE_EVIL_NOT_ENOUGH, "魔編組為包含10名以上魔屬性角色的編組。當持有的魔屬性角色未滿10名時無法選擇。"},
            {Message.AUTO_DECK_FAILURE_DRAGON_NOT_ENOUGH, "龍編組為包含10名以上龍屬性角色的編組。當持有的龍屬性角色未滿10名時無法選擇。"},
            {Message.AUTO_DECK_FAILURE_DECK_NOT_ENOUGH, "混合編組為神・魔・龍屬性各包含4名以上的編組。當各屬性持有的角色未滿4名時無法選擇。"},
            {Message.AUTO_DECK_FAILURE_BEST_EFFORT_BUT_ERROR, "無法作成滿足輔助選擇條件的編組。"},
            {Message.AUTO_DECK_FAILURE_FOR_ALREADY_SELETED, "從已選擇的棋子中無法作成滿足輔助選擇條件的編組。"},
            {Message.REMOVE_DECK_CONFIRM, "將{0}清除。\n確定要繼續嗎？"},
            {Message.INVALID_DECK_NO, "編組{0}無法使用。"},
            {Message.CANT_EDIT_DECK_REASON_COST_MAX, "超過最大Cost、無法選擇。"},
            {Message.CANT_EDIT_DECK_REASON_BUSY, "已包含在編組裡。"},
            {Message.CANT_EDIT_DECK_REASON_SAME_CARD_LIMIT, "超過角色使用限制無法追加。此棋子最多可使用{0}個。"},
            {Message.CANT_EDIT_DECK_REASON_FULL, "已選擇{0}個。\n無法再選擇更多。"},
            {Message.CANT_EDIT_DECK_REASON_SHORT_CARD, "請設定合計{0}個。"},
            {Message.INCOMPLETE_DECK_REASON_COSTOVER, "超過Cost限制。\n請重新組成。"},
            {Message.CANT_CHANGE_LEADER, "編組不成立時無法進行隊長變更。"},
            {Message.UNAVAILABLE_ITEM, "已達可購買上限、無法購入更多。"},
            {Message.RECOVERY_STAMINA_FOR_BATTLE_CONFIRM, "進行對戰所需的體力不足。是否使用{0}星石來回復最大體力量？"},
            {Message.RECOVERY_STAMINA_CONFIRM, "確定使用{0}個星石來回復最大體力量嗎？"},
            {Message.ADD_CARD_BOX_CONFIRM, "確定使用{0}個星石來增加棋子最大持有數{1}個嗎？\n(一般箱&強化箱的最大持有數將各增加{2}個)\n\n<目前持有數>\n一般箱 {3} / {4}\n強化箱 {5} / {6}"},
            {Message.CONTINUE_GAME_CONFIRM, "確定使用{0}個星石再次挑戰嗎？\n(目前持有數：{1}個)"},
            {Message.RECOVERY_STAMINA, "體力回復了。"},
            {Message.ADD_CARD_BOX, "棋子的持有上限增為{0}。"},
            {Message.CONTINUE_GAME, "再次進行對戰。"},
            {Message.STAR_PIECE_PURCHASED, "購入星石成功。"},
            {Message.SPECIAL_PACK_PURCHASED, "購入{0}成功。"},
            {Message.RECOVERY_PURCHASE_SUCCESS, "完成未正常結束的購買程序。"},
            {Message.REMAINING_PURCHASED_RECEIPT_INVALID, "未完成的星石購買紀錄確認完畢、購買無效。"},
            {Message.REMAINING_PURCHASED_RECEIPT_CONFIRM, "復原星石購買過程。"},
            {Message.FRIEND_DELETE, "確定要解除戰友？"},
            {Message.FRIEND_DELETE_RESULT, "已取消與{0}的戰友關係"},
            {Message.FRIEND_APPLY_SUCCESS, "已送出戰友申請。"},
            {Message.FRIEND_APPLY_MAX, "對方的戰友數量已達上限、\n無法申請。"},
            {Message.FRIEND_AGREE_MAX, "自己的戰友數量已達上限、無法接受。"},
            {Message.FRIEND_REQUEST_EMPTY, "沒有戰友申請"},
            {Message.FRIEND_AGREE_RESULT, "與{0}成為戰友了。"},
            {Message.FRIEND_DISAGREE_RESULT, "已拒絕{0}的戰友申請。"},
            {Message.FRIEND_INTRODUCE_COPY, "已複製招待碼。\n可用來貼在部落格或社群網站上。"},
            {Message.SEND_INTRODUCE_CODE, "已送出招待碼。"},
            {Message.USER_NAME_INPUT_NEW, "請輸入新的暱稱。\n(8個中文字以內)"},
            {Message.USER_NAME_INPUT_FIRST, "請輸入您的暱稱。(8個中文字以內)\n※之後可再進行變更。"},
            {Message.USER_NAME_CONFIRM, "\"{0}\"\n確定使用這個暱稱？"},
            {Message.DECK_NAME_INPUT, "請輸入新的編組名稱。(10個中文字以內)"},
            {Message.CHANGE_USER_NAME_SUCCESS, "已變更暱稱。"},
            {Message.INPUT_USER_COMMENT, "請輸入新的自我介紹。({0}個中文字以內)"},
            {Message.INPUT_USER_COMMENT_CONFIRM, "\"{0}\"\n使用這個自我介紹？"},
            {Message.CHANGE_USER_COMMENT_SUCCESS, "已變更自我介紹。"},
            {Message.MESSAGE_LIST_EMPTY, "沒有任何訊息紀錄。"},
            {Message.HISTORY_EMPTY, "還沒有對戰紀錄。"},
            {Message.CONFIRM_SNS_LINK, "無法與{0}進行連動。是否進行認證？"},
            {Message.CONFIRM_SNS_UNLINK, "確定解除連動？"},
            {Message.SNS_LINK_COMPLETED, "完成玩家資料與{0}的連動。"},
            {Message.SNS_UNLINK_COMPLETED, "解除玩家資料與{0}的連動。"},
            {Message.CANT_SNS_LINK_FOR_ALREADY, "指定的{0}帳號正與其他遊戲帳號連動中。是否進行解除與目前的帳號連動？"},
            {Message.RECOVERY_QUEST, "在前次vsCPU對戰中途離開。是否繼續對戰？"},
            {Message.CONFIRM_DISPOSE_QUEST, "將會無法繼續前次vsCPU對戰、是否確定放棄對戰？"},
            {Message.RECOVERY_QUEST_FAILED, "前次中斷的vsCPU對戰與現在的App版本不符合。\n無法繼續這場對戰。\n\n中斷對戰版本：{0}\n現在程式版本：{1}"},
            {Message.DEBUG_CONFIRM, "確定要送出郵件給開發者嗎？（僅為除錯用。）\n{0}"},
            {Message.PREMIUM_GACHA_CONFIRM, "確定使用{0}個星石\n抽轉蛋嗎？"},
            {Message.LILIA_GACHA_CONFIRM, "確定要抽莉莉亞轉蛋嗎？"},
            {Message.GOLD_GACHA_CONFIRM, "確定使用{0}金幣\n抽轉蛋嗎？"},
            {Message.OTHELLOTO_GACHA_CONFIRM, "確定使用奧賽羅機票券{0}抽轉蛋嗎？"},
            {Message.EVENTCOIN_GACHA_CONFIRM, "確定使用{0}{1}抽轉蛋嗎？"},
            {Message.USER_ID_COPY, "已複製玩家ID。"},
            {Message.MAX_BOX_SLOT, "已達到{0}的最大持有數。\n\n<目前持有數>\n一般箱 {1} / {2}\n強化箱 {3} / {4}"},
            {Message.CLIPBOARD_COPY, "已複製。"},
            {Message.CANNOT_SEARCH_OWN_ID, "無法檢索自己的玩家ID。"},
            {Message.CLEAR_CACHE, "將程式復原到安裝完成時的狀態。\n（對戰中的資料也會被刪除）\n清除快取後、將需要再次下載開始遊戲時所需的檔案。\n在下載完成之前無法遊玩遊戲。\n確定要清除快取嗎？"},
            {Message.CLEAR_CACHE_CONFIRMATION, "安裝完成後額外下載的檔案會全部被清除。但不會清除玩家資料。\n並且需要大量通訊流量\n依照情況會花費一段時間\n當裝置的剩餘空間不足時、\n將無法進行下載。\n確定清除快取？"},
            {Message.CLEAR_CACHE_UNUSED, "刪除用不到的老舊快取。\n\n確定清除快取？"},
            {Message.CLEAR_CACHE_ON_NEXT_LAUNCH, "選擇「是」以後關閉App、下回啟動時將清除快取。\n此操作並不會刪除玩家資料。\n確定清除快取？"},
            {Message.ASSET_MODIFIED, "遊戲內容已更新。將回到標題畫面下載最新的檔案。"},
            {Message.ASSET_DOWNLOAD_ERROR, "發生通訊問題。\n請確認網路環境後再試一次。"},
            {Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR1, "下載失敗。\n請嘗試重新開始下載。"},
            {Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR2, "下載失敗。\n請嘗試繼續進行下載。"},
            {Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR3, "下載失敗。\n請嘗試在其他場所進行下載。"},
            {Message.ASSET_DOWNLOAD_UNAUTH_ACCESS_ERROR4, "下載失敗。\n煩請透過客戶服務反映問題。"},
            {Message.AREA_LIMIT, "目前開放之所有主線關卡\n已全部完成。\n敬請期待後續改版更新。"},
            {Message.CLEAR_COLOSSEUM, "已獲得所有報酬、無法繼續參加此活動。"},
            {Message.SHORT_CLASS_ID, "必要條件為\n{0}以上"},
            {Message.CHANGE_DEVICE_FLOW_ERROR, "此裝置上沒有任何遊戲紀錄。請先在有遊戲紀錄的裝置上完成轉移手續。"},
            {Message.CHANGE_DEVICE_MAX, "成功繼承資料。\n本月將無法再透過繼承碼\n繼承玩家資料。\n請多加注意。\n\n※透過社群帳號連動將不會受到次數限制。"},
            {Message.CHANGE_DEVICE_REST, "成功繼承資料。\n透過繼承碼的資料轉移\n尚餘{0}次。請多加留意。\n\n※透過社群帳號連動將不會受到次數限制。"},
            {Message.CHANGE_DEVICE_NO_LIMIT, "成功繼承資料。"},
            {Message.RECOVERY_PURCHASE_CONFIRM, "正在完成未正常結束的購買程序。\n當購買途中斷線的時候、將會出現此畫面。\n（此處理不會發生額外的購買訂單）\n請務必同時確認此裝置的帳號登入狀態是否正常。"},
            {Message.UNCOMPLETE_PURCHASE_SYNC, "正在同步未正常結束的購買程序。\n當購買途中斷線的時候、將會出現此畫面。\n（此處理不會發生額外的購買訂單）\n請務必同時確認此裝置的帳號登入狀態是否正常。"},
            {Message.PROBLEM_REPORT_SUCCESS, "感謝您的回報。\n當調查結果完成時將會個別回信通知、敬請見諒。"},
            {Message.CONFIRM_MAIL_APP, "將啟動電子郵件App。是否同意？"},
            {Message.PURCHASE_SHORT_REVERSE_COIN, "逆轉幣不足無法交換。\n逆轉幣可以透過販賣角色棋來獲得。"},
            {Message.BUY_CARD, "以{2}交換了{0}{1}名。"},
            {Message.BUY_EVOITEM, "以合計{2}交換了{0}{1}個。"},
            {Message.BUY_COIN, "以合計{1}交換了{0}。"},
            {Message.PURCHASE_SALE_ERROR, "特價活動結束。\n頁面將更新。"},
            {Message.PURCHASE_SALE_ENTER, "特價活動開始。\n頁面將更新。"},
            {Message.MISSION_CHANGE, "是否放棄此任務改挑戰其他任務？\n\n※1日只能更換1次。"},
            {Message.MISSION_GET_REWARD, "已獲得{0}！"},
            {Message.MISSION_OUT_OF_SCHEDULE, "此任務的期限已過。將更換其他任務。"},
            {Message.PURCHASED_EVENT, "以{1}逆轉幣交換了{0}。"},
            {Message.PURCHASED_EVENT_ALREADY_EXCHANGED, "已交換{0}、現在開放中。"},
            {Message.PURCHASED_EVENT_OUT_OF_SCHEDULE, "{0}開放期間已結束。"},
            {Message.GIFT_RECEIVEALL_CONFIRM, "從收取期限最近的禮物開始\n最多一次收取{0}件。"},
            {Message.STOCK_DECK_MAX, "編組倉庫已達上限。是否刪除未設定為最愛的舊編組倉庫「{0}」來保存現在這個編組？"},
            {Message.STOCK_DECK_ALL_FAVORITE, "編組倉庫全部被設定為最愛編組、無法進行刪除。"},
            {Message.STOCK_DECK_SAVE_POSSIBLE, "「{0}」\n可加上訊息保存至編組倉庫。(30中文字以內)"},
            {Message.STOCK_DECK_SAVED, "已將此編組保存至編組倉庫。"},
            {Message.STOCK_DECK_COMMENT_CHANGE, "請輸入訊息。\n({0}中文字以內)"},
            {Message.STOCK_DECK_READ, "是否要以倉庫中「{2}」複寫到{0}「{1}」？"},
            {Message.STOCK_DECK_DELETE, "目前未持有此編組內的任何1枚棋子、無法讀取。是否刪除此編組？"},
            {Message.PURCHASE_SHORT_BATTLE_COIN, "對戰幣不足無法交換。\n對戰幣可透過獎杯戰等玩家對戰活動來獲得。"},
            {Message.PURCHASE_NOT_REACH_CLASS, "必須為{1}以上階級才能交換{0}。"},
            {Message.SALE_FROM_CARD_BOX, "確定要賣出{0}嗎？"},
            {Message.SALE_OVER_A_RANK_NORMAL_CARD, "此為A級以上一般棋子。\n確定要賣出嗎？"},
            {Message.PURCHASE_UNINTERRUPTED, "並未找到中斷的購買程序。"},
            {Message.SHORT_FAVORITE_SELECTED, "請選擇{0}名以上的最愛棋子。"},
            {Message.CANT_FAVORITE_FOR_TOO_MANY, "最多可選擇{0}名。"},
            {Message.PVP_PENALTY_NOW, "由於在前次對戰中離開、正在由AI代理對戰。在結束前無法進行對戰。\n\n- 預測對戰結束時間 -\n<font color=#e4007f>{0}</font>"},
            {Message.PVP_PENALTY_COMPLETE, "由於在前次對戰中離開、已由AI代理對戰。"},
            {Message.EXIST_UNCOMPLETE_BATTLE, "由於存在前次中斷對戰、無法進行新的對戰。"},
            {Message.PVP_PENALTY_BATTLE_AI, "由於在前次對戰中離開、正在由AI代理對戰。在結束前無法進行對戰。"},
            {Message.PVP_CUP_TODAY_BATTLE_LIMIT, "{0}的對戰次數\n已達上限。"},
            {Message.PVP_CUP_NO_BATTLE_AVAILABLE, "對戰期間結束\n結果發表\n{0}！"},
            {Message.HOWTOGET_STAMP, "{0}"},
            {Message.CHANGE_STAMP_OTHERPAGE, "此貼圖已設定在第{0}頁。是否要從第{0}頁刪除移動至第{1}頁？"},
            {Message.CHANGE_STAMP_SAMEPAGE, "此貼圖已設定在同個頁面。是否要改變順序？"},
            {Message.SELECT_AT_ONCE, "一次最多可選擇{0}個"},
            {Message.NO_ERROR, "沒有錯誤。"},
            {Message.CLEAR_TOWER_FLOOR, "此階層已過關。"},
            {Message.NEXT_POSSIBLE_STAGE, "下個挑戰的是第{0}層。"},
            {Message.CLASS_LIMITED_TOWER, "要挑戰這個階層、必須先在前賽季的階級戰中最高到達{0}{1}過。"},
            {Message.DREAM_GACHA_LIMITED, "今天已無法再轉。\n{0}後、將可再次抽轉蛋"},
            {Message.EVENT_NOTIFICATION_REGISTER, "當可以獲得此角色的活動下次開放時將會收到通知！\n(尚可登錄 {0}名)\n\n※可從棋箱的活動角色通知來進行解除。"},
            {Message.EVENT_NOTIFICATION_REGISTER_WARNING, "此角色目前有活動可獲得。是否進行活動角色通知登錄？"},
            {Message.EVENT_NOTIFICATION_REACH_LIMIT, "活動角色通知最多可登錄{0}名。\n\n目前的登錄數：{1}名\n\n要繼續追加的話請先解除其他登錄角色。"},
            {Message.BATTLE_JOIN_FREE, "要參加「{0}」嗎？\n\n※對戰開始時間有可能提早。到時候將會透過通知視窗或對話窗進行通知。(可能會有些許延遲。)"},
            {Message.BATTLE_JOIN_COIN, "要使用<font color=#ff4c2f>對戰幣×{0}</font>來參加「{1}」嗎？\n\n※對戰開始時間有可能提早。到時候將會透過通知視窗或對話窗進行通知。(可能會有些許延遲。)\n※若未成功舉行、將會退還對戰幣至禮物BOX。"},
            {Message.BATTLE_PASSWORD_INPUT, "請輸入暗號。"},
            {Message.BATTLE_PASSWORD_RETRY, "暗號不正確。請再輸入一次。"},
        };

        /// <summary>
        /// Button text for each Label value; none contains a format slot, so EnumToLabel's result
        /// can be shown directly. The field comes before the Label enum in the file, which C#
        /// allows because member order in a type doesn't affect name lookup. Static fields are
        /// initialized in textual order, and this one depends on neither of the other two.
        /// </summary>
        private static readonly Dictionary<Label, string> labels = new Dictionary<Label, string>
        {
            {Label.TWITTER, "推特"},
            {Label.OFFICIAL_SITE, "官方網頁"},
            {Label.BUY, "購買"},
            {Label.DEBUG_MAIL, "Debug Mail"},
            {Label.INQUIRE, "客服"},
            {Label.QUIT, "結束"},
            {Label.CONTINUE, "繼續"},
            {Label.UPDATE, "更新"},
            {Label.LATER, "稍後"},
            {Label.SELL, "販賣"},
            {Label.CLOSE, "關閉"},
            {Label.POWER_UP, "強化"},
            {Label.SUSPEND, "放棄"},
            {Label.CONFIRM, "確認"},
            {Label.RELEASE, "解除"},
            {Label.CANCEL, "取消"},
            {Label.INPUT_COMPLETE, "輸入完成"},
            {Label.YES, "是"},
            {Label.NO, "否"},
            {Label.OK, "OK"},
            {Label.VIEW_RESULT, "觀看結果"},
            {Label.INTRODUCE, "介紹"},
            {Label.ADD_CARD_BOX, "棋箱擴張"},
            {Label.DOWNLOAD, "下載"},
            {Label.DISCARD_SNAPSHOOT, "放棄"},
            {Label.TO_CLASS_MATCH, "前往階級對戰"},
            {Label.CHANGE, "交換"},
            {Label.RETRY, "重試"},
            {Label.CHALLENGE, "挑戰"},
            {Label.RECEIVE, "領取"},
            {Label.RECEIVE_ALL, "所有種類領取"},
            {Label.RECEIVE_ALL_EXCLUDE_CARD, "角色棋子外全領取"},
            {Label.LIST, "一覧"},
            {Label.SAVE, "保存"},
            {Label.DELETE, "刪除"},
            {Label.EVOLVE, "進化"},
            {Label.RECEIVE_ALL_EXCLUDE_REINFORCE_CARD, "強化印棋子外全領取"},
            {Label.REGISTER, "登錄"},
        };

        /// <summary>
        /// Keys for labels, with implicit values 0 through 37 in declaration order, so
        /// default(Label) is TWITTER. An unset Label therefore looks up a real button text instead
        /// of failing. A new member needs a labels entry, or EnumToLabel throws.
        /// </summary>
        public enum Label
        {
            TWITTER,
            OFFICIAL_SITE,
            BUY,
            DEBUG_MAIL,
            INQUIRE,
            QUIT,
            CONTINUE,
            UPDATE,
            LATER,
            SELL,
            CLOSE,
            POWER_UP,
            /// <summary>
            /// SUSPEND and DISCARD_SNAPSHOOT map to the same text, so the two buttons read the
            /// same.
            /// </summary>
            SUSPEND,
            CONFIRM,
            RELEASE,
            CANCEL,
            INPUT_COMPLETE,
            YES,
            NO,
            OK,
            VIEW_RESULT,
            INTRODUCE,
            ADD_CARD_BOX,
            DOWNLOAD,
            DISCARD_SNAPSHOOT,
            TO_CLASS_MATCH,
            CHANGE,
            RETRY,
            CHALLENGE,
            RECEIVE,
            /// <summary>
            /// RECEIVE_ALL and its two EXCLUDE variants differ only in which cards they name in
            /// their text.
            /// </summary>
            RECEIVE_ALL,
            RECEIVE_ALL_EXCLUDE_CARD,
            LIST,
            SAVE,
            DELETE,
            EVOLVE,
            RECEIVE_ALL_EXCLUDE_REINFORCE_CARD,
            REGISTER
        }

        /// <summary>
        /// Extension form of EnumToMessage, so Message.SHORT_GOLD.ToMessage() returns the same
        /// string as EnumToMessage(Message.SHORT_GOLD). Title and Label have no such extensions.
        /// </summary>
        public static string ToMessage(this Message m)
        {
            // Forwarding keeps a single lookup path, so both entry points throw the same
            // KeyNotFoundException for a Message with no entry.
            return EnumToMessage(m);
        }

        /// <summary>
        /// Returns the stored title unformatted. For USER_ID_COPY and CLIPBOARD_COPY the stored
        /// value is null, so callers get null, not an exception. A value cast from an int outside
        /// the enum, such as (Title)(-1), has no key and makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static string EnumToTitle(Title t)
        {
            return titles[t];
        }

        /// <summary>
        /// Returns the raw text with its {n} slots still in place. For example, SHORT_STAR_PIECE
        /// must be passed through string.Format with the shortfall, so an argument of 30 yields
        /// "不足30個星石。" followed by a line break and the purchase prompt.
        /// </summary>
        public static string EnumToMessage(Message m)
        {
            return messages[m];
        }

        /// <summary>
        /// Indexes labels directly. Because labels are never null and never contain slots, the only
        /// failure is KeyNotFoundException for a value without an entry.
        /// </summary>
        public static string EnumToLabel(Label l)
        {
            return labels[l];
        }

        /// <summary>
        /// Builds a fresh list of every title text. It includes the two null entries and repeated
        /// texts such as "戰鬥", which both BATTLE and EXIST_UNCOMPLETE_BATTLE map to. The Title keys
        /// are dropped, so a string in the list cannot be traced back to its value.
        /// </summary>
        public static List<string> GetAllTitleString()
        {
            // ToList copies the values into a new list, so adding to or removing from the result
            // leaves the table unchanged.
            return titles.Values.ToList();
        }

        /// <summary>
        /// Returns every message text, with slots unfilled and in the dictionary's enumeration
        /// order. Identical texts kept under different keys appear once per key.
        /// </summary>
        public static List<string> GetAllMessageString()
        {
            return messages.Values.ToList();
        }

        /// <summary>
        /// Returns every label text in a new list; "放棄" appears twice because two labels map to it.
        /// </summary>
        public static List<string> GetAllLabelString()
        {
            return labels.Values.ToList();
        }
    }
}
