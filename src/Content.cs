/// <summary>
/// Screen and destination identifiers. Only UNKNOWN has an explicit value, and each other member is
/// the previous value plus one. Inserting or removing an entry therefore renumbers everything after
/// it. If the integer values are stored or compared anywhere, add new entries just above MAX.
/// </summary>
public enum Content
{
    /// <summary>
    /// Zero is also the default of an unset Content field, so an unset value reads as UNKNOWN
    /// rather than as a real screen.
    /// </summary>
    UNKNOWN = 0,

    //バトル選択
    SELECT_BOARDS,            // ボード選択
    
    //バトルトップ
    VS_CPU_TOP,    // VS CPU　トップ
    VS_PLAYER_TOP, // VS PLAYER　トップ
    /// <summary>
    /// The same screen as VS_PLAYER_TOP, opened with one button focused. It has its own value so
    /// callers can tell the two entry routes apart.
    /// </summary>
    VS_PLAYER_TOP_FOCUS_DAIRY_COLOSSEUM, // リリタぐるみボタンフォーカスのVS PLAYER　トップ

    PRACTICE_BATTLE_TOP,    // お手軽トレーニング トップ
    FAVORITE,               // お気に入り
    BATTLE_STAGE_LIST,      // バトルマップ選択
    BATTLE_TOP,             // バトルトップ
    /// <summary>
    /// The same pairing as above: BATTLE_TOP opened with the friend button focused.
    /// </summary>
    BATTLE_TOP_WITH_FRIEND_FOCUS, // バトルトップ ともだちボタンフォーカス
    
    //クエスト
    QUEST_AREA,             // クエスト地区選択
    QUEST_STAGE,            // クエスト戦闘開始確認
    
    //バトルデッキ
    SELECT_BATTLE_DECK,     // 戦闘で使用するデッキ選択
    SELECT_BATTLE_HELPER,   // 戦闘で使用するヘルパー選択
    
    //イベント
    EVENT_AREA_LIST,        // イベントエリアリスト
    EVENT_RANKING,          // イベントランキング
    
    //巨塔
    TOWER_TOP,             // 巨塔トップ
    TOWER_DETAIL,          // 巨塔詳細
    TOWER_FRIEND_LIST,     // 巨塔ゲスト選択
    
    //PVPコロシアム
    PVP_COLOSSEUM,         // コロシアム　トップ
    
    //クラスマッチ
    CLASS_MATCH_TOP,            // クラスマッチトップ
    CLASS_MATCH_SEASON_REPORT,  // クラスマッチシーズンレポート
    
    //PVPカップ
    PVP_CUP,               // カップ　トップ
    
    //疾風号
    PVP_BWMATCH,           // 疾風号　トップ

    // アツアゲバトル
    CUSTOM_BATTLE_TOP,          // ルームリスト
    CUSTOM_BATTLE_CREATE,       // ルーム建て
    CUSTOM_BATTLE_ENTRY_LIST,   // エントリーリスト
    CUSTOM_BATTLE_ENTRY_DETAIL, // エントリー詳細
    CUSTOM_BATTLE_SEARCH,       // ルーム検索
    CUSTOM_BATTLE_RANKING,      // ルームランキング
    CUSTOM_BATTLE_USER_LIST,    // 参加者リスト
    CUSTOM_BATTLE_REPORT_LIST,  // 対戦報告一覧
    CUSTOM_BATTLE_ENTRY_TERM,       // エントリー期間
    CUSTOM_BATTLE_BATTLE_TERM,      // 対戦報告期間
    CUSTOM_BATTLE_TOTALIZATION_TERM,// 集計期間
    CUSTOM_BATTLE_RESULT_TERM,      // リザルト発表期間
    CUSTOM_BATTLE_RECEIVE_PRIZE,    // 報酬受け取り

    //PVPバトル準備
    PVP_READY_TOP,                 // バトル　トップ
    
    //友達対戦マッチング
    PVP_SEARCH_FRIEND_NEAR,        // すれちがい対戦
    PVP_SEARCH_FRIEND_LIST,        // 友達対戦
    PVP_SEARCH_FRIEND_DIRECT,      // ID対戦

    //PVPバトル準備
    PVP_READY_CLASS_MATCH,         // クラスマッチ
    PVP_READY_QUICK_BATTLE,        // クイックバトル
    PVP_READY_COLOSSEUM,           // コロシアム
    PVP_READY_CUP,                 // カップ
    PVP_READY_BWMATCH,             // 疾風号
    PVP_READY_CUSTOM_BATTLE,       // アツアゲバトル
    
    //対戦予定可能者一覧
    PVP_BATTLE_OPPONENT_LIST,      // 対戦可能者一覧
    
    //招待
    PVP_INVITE,                    // 招待
    PVP_INVITE_ACCEPT,             // 招待承認

    //PVPバトル準備(詳細)
    PVP_BATTLE_READY,              // バトル準備

    //使用デッキ変更
    PVP_SELECT_DECK,               // 使用デッキ変更

    //対戦準備エラー
    PVP_READY_FAILED,              // 対戦エラー

    //PVPバトル準備(詳細)
    PVP_BATTLE_INFO_SKIP,          // バトル情報スキップ確認

    //NPC対戦待機
    PVP_NPC_READY,                 // NPC対戦待機

    //デッキ準備完了待機
    PVP_READY_COMPLETED,           // デッキ準備完了待機

    //疾風号
    BWMATCH_FRIEND_LIST,           // 友達一覧
    BWMATCH_FRIEND_RANKING,        // 友達の疾風号ランキング
    
    //対人戦ウェブビュー
    WEBVIEW_ABOUT_PVP_INCENTIVE,   // 対人戦ウェブビュー
    WEBVIEW_ABOUT_CLASSMATCH,      // クラスマッチ説明
    
    //カード図鑑
    CARD_BOX_TOP,                  // カード図鑑
    CARD_BOX_SALE,                 // カード売却
    CARD_BOX_POSSESSION,           // カード所持確認

    //カードパワーアップ
    CARD_BOX_POWER_UP_TOP,       // カードトップ
    CARD_BOX_POWER_UP,           // 育成
    CARD_BOX_POWER_UP_MATERIALS, // 育成素材選択
    CARD_BOX_POWER_UP_RESULT,    // 育成結果

    //カード強化合成
    CARD_BOX_EVOLUTION_TOP, // 強化トップ
    CARD_BOX_EVOLUTION_LIST, // 強化合成可能カード一覧
    CARD_BOX_EVOLUTION, // 強化
    CARD_BOX_EVOLUTION_NEED_CARD, // 必要カードリスト選択
    CARD_BOX_EVOLUTION_RESULT, // 強化合成結果
    
    //ヘルパー
    CARD_BOX_HELPER_LIST,  // ヘルパー設定状況
    CARD_BOX_HELPER_EDIT,  // リリタ設定
    
    //イベント通知
    CARD_BOX_EVENT_NOTIFICATION, //イベント通知一覧
    CARD_BOX_EVENT_NOTIFICATION_DETAIL, //通知詳細
    
    //デッキ
    DECK_FORMATION,        // デッキ編成
    DECK_CHANGE_LEADER,    // リーダー変更
    DECK_EDIT,             // デッキ編集
    DECK_CLEAR,            // デッキ解除
    DECK_SAVE,             // デッキ保存
    DECK_RESTORE,          // デッキ復元
    DECK_CHANGE_NAME,      // デッキ名変更

    //保存デッキ
    STOCK_DECK_LIST,       // 一覧
    STOCK_DECK_DETAIL,     // 詳細
    
    //スタンプ
    STAMP_TOP,                 // スタンプ設定
    STAMP_ORDER,               // スタンプ順変更
    STAMP_BOX,                 // スタンプ所持確認
    STAMP_CHANGE_SOLO,         // 単体変更確認
    STAMP_CHANGE_ALL,          // 一括変更確認

    //進化BOX
    EVOLUTION_BOX,             // 進化BOX

    //ガチャ
    GACHA_TOP,                 // ガチャ
    GACHA_GOLD,                // ガチャ（ゴールド）
    GACHA_MACHINE,             // ガチャ（抽選）
    GACHA_PREMIUM,             // ガチャ（プレミアム）
    GACHA_EVENTCOIN,           // ガチャ（イベントコイン）
    WEBVIEW_GACHA_DETAIL,      // ガチャ詳細

    //ショップ
    SHOP_TOP,                  // ショップ
    SHOP_REVERSE_COIN_CARD,    // ショップ（リバースコイン・カード）
    SHOP_REVERSE_COIN_EVOITEM, // ショップ（リバースコイン・進化素材）
    SHOP_REVERSE_COIN_EVENT,   // ショップ（リバースコイン・イベント）
    SHOP_BATTLE_COIN_CARD,     // ショップ（バトルコイン・カード）
    SHOP_EVENT_COIN,           // ショップ（イベントコイン・カード）
    SHOP_STRUCTURE_SET,        // ショップ（構築済みデッキ）
    PURCHASE_STAR_PIECE,       // スターピース購入
    PURCHASE_SPECIAL_PACK,     // 特別パック購入
    RECOVERY_STAMINA,          // スタミナ回復
    ADD_MAX_BOX_SLOT,          // ボックス拡張

    //メニュー
    MENU_TOP,                  // メニュー
    USER_INFO,                 // ユーザー情報
    MESSAGES,                  // 通知
    CONTACT,                   // お問い合わせ
    REQUEST,                   // リクエスト
    WEB_SITE,                  // 公式サイト
    TWITTER,                   // 公式Twitter
    LINE,                      // 公式Line
    WIKI,                      // Wiki
    FACEBOOK,                  // Facebook
    MIRRATIV,                  // Mirrativ
    TITLE,                     // 称号リバース図鑑
    REFERENCE,                 // 豆知識リバース図鑑
    QR_CODE,                   // QRコードバトル
    MISSION,                   // ミッション
    GIFTBOX,                   // ギフトボックス

    //オセロ
    OTHELLOTO_TOP,             // OTHELLOTOトップ
    OTHELLOTO,                 // OTHELLOTO

    //webview
    WEBVIEW_MENU_BANNER,                       // メニューバナー
    WEBVIEW_NEWS,                              // お知らせ
    WEBVIEW_HELP,                              // HELP
    WEBVIEW_CHANGE_DEVICE_TITLE,               // 機種変更引き継ぎ説明ページ（ログインページの方から飛んでくる方）
    WEBVIEW_CHANGE_DEVICE_MENU,                // 相談先延長案内ページ
    WEBVIEW_CHANGE_DEVICE_ALERT,               // アラート
    /// <summary>
    /// Differs from WEBVIEW_CHANGE_DEVICE_ALERT only in having no back button.
    /// </summary>
    WEBVIEW_CHANGE_DEVICE_ALERT_NO_BACK_BUTTON, // 戻るボタンのないアラート
    WEBVIEW_RULE,   // ゲーム規則書
    WEBVIEW_LAW,                               // 特定商取引法
    WEBVIEW_PURCHASE_LAW,                      // 購入に関する注意事項
    WEBVIEW_PRIVACY_POLICY,                    // プライバシーポリシー
    WEBVIEW_COPYRIGHTS,    // 権利表記
    WEBVIEW_PROBLEM_REPORT,                    // 不具合報告(不正報告)
    WEBVIEW_REVERSI_CHANNEL, //リバーシチャンネル
    
    //ともだち
    FRIEND_TOP,                // ともだちトップ
    FRIEND_LIST,               // ともだち一覧
    FRIEND_REQUEST_LIST,       // ともだちリクエスト一覧
    FRIEND_SEARCH,             // ともだち検索
    FRIEND_APPLY,              // ともだち申請

    //紹介キャンペーン
    WEBVIEW_INTRODUCE_CAMPAIGN,// 紹介キャンペーン

    // 広告
    WEBVIEW_TERMS, // 利用規約
    WEBVIEW,       // 広告webview

    //ican
    ICAN_PACK,         // パックの購入
    ICAN_BIND_ACCOUNT, // プレイヤーアカウントとの紐づけ
    ICAN_BIND_PHONE,   // 電話番号認証

    /// <summary>
    /// Catch-all for destinations that have no entry of their own.
    /// </summary>
    OTHERS, //その他
    
    GIFT_LIST_MENU_CONTENT,    // メニューのギフト一覧の見出し（タップ不可）
    BATTLE_EVENT_TOP,          // イベントバトル　トップ
    EVENT_BATTLE_TERM,         // イベントバトルの期間画面
    BASIC_BATTLE_TERM,         // 通常バトルの期間画面
    /// <summary>
    /// Not a screen. Its value equals the number of entries before it, so it can size arrays or
    /// bound loops. It shifts whenever an entry is added above it.
    /// </summary>
    MAX,
}
