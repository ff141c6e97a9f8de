/*
 * Maps each APIStatus value to a display message and a severity type (SYSTEM, NORMAL or UNKNOWN),
 * and builds the text shown to the player when an API call ends in that status. The static
 * constructor fills one private dictionary through Register, which calls Add once per status. The
 * table is then only read. GetInfo is the single lookup that IsSystemError and GetMessage build
 * on. GetMessage falls back to a generic error text for statuses that were never registered, and
 * it adds the status name to the text in debug mode or when the entry is typed SYSTEM.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;

/// <summary>
/// APIからの情報一覧を管理するクラス
/// </summary>
public static class APIStatusInfoTable
{
    /// <summary>
    /// 不明なエラーが発生した際に表示されるメッセージ
    /// </summary>
    private const string SYSTEM_ERROR_MESSAGE = "發生系統錯誤，請稍後再試。";

    /// <summary>
    /// 通信状態情報とメッセージの対応表
    /// </summary>
    private static readonly Dictionary<APIStatus, APIStatusInfo> mTable;

    /// <summary>
    /// クラスの静的メンバの初期化
    /// </summary>
    static APIStatusInfoTable()
    {
        // The dictionary must exist before Register runs, because every Add call reads and writes
        // mTable; if these two lines were swapped, the first Add would hit a null field and the
        // type could never be initialized.
        mTable = new Dictionary<APIStatus, APIStatusInfo>();
        // The static constructor runs once, before the first use of any static member, so every
        // lookup sees the fully built table. Add is private and only Register calls it, so no
        // entry is added or changed after this point.
        Register();
    }

    /// <summary>
    /// 引数で指定したステータスに対応する情報を返す
    /// </summary>
    /// <param name="status">情報を得たいステータス</param>
    /// <returns>ステータスに対応した情報。存在しない場合はnull</returns>
    public static APIStatusInfo GetInfo(APIStatus status)
    {
        // The key is checked first because the dictionary indexer throws KeyNotFoundException for
        // a missing key, while this method promises null instead.
        if (mTable.ContainsKey(status))
        {
            // Returns the shared APIStatusInfo instance stored at registration, not a new object
            // per call.
            return mTable[status];
        }
        // Both callers in this class test for null: IsSystemError treats it as "not a system
        // error" and GetMessage swaps in the generic text. Any new caller has to do the same.
        return null;
    }

    /// <summary>
    /// 引数で指定したステータスがシステムエラーか調べる
    /// </summary>
    /// <param name="status">調べたいステータス</param>
    /// <returns>システムエラーの場合はtrue、それ以外はfalse</returns>
    public static bool IsSystemError(APIStatus status)
    {
        // Reuses GetInfo, so the type check and the message lookup always agree on which statuses
        // count as registered.
        APIStatusInfo info = GetInfo(status);
        if (info == null)
        {
            // A status with no entry is reported as not a system error. As a result, GetMessage
            // shows the generic text for it without the bracketed status, unless debug mode is on.
            return false;
        }
        // Only SYSTEM gives true; NORMAL and UNKNOWN both give false. For example,
        // ERRORS_MAINTENANCE is registered as SYSTEM and yields true, while ERRORS_GACHA_EXPIRED
        // is NORMAL and yields false.
        return info.Type == APIStatusType.SYSTEM;
    }

    /// <summary>
    /// 引数で指定したステータスに対応するメッセージを返す
    /// 対応する情報がなければ共通メッセージを返す
    /// </summary>
    /// <param name="status">情報を得たいステータス</param>
    /// <returns>ステータスに対応したメッセージ</returns>
    public static string GetMessage(APIStatus status)
    {
        // Starts as null, but both branches below assign it, so the append step never works on an
        // unset local.
        string message = null;
        APIStatusInfo info = GetInfo(status);
        if (info != null)
        {
            // The registered text is used as-is, including any embedded line breaks. No
            // placeholder substitution happens here.
            message = info.Message;
        }
        else
        {
            // Unregistered statuses get the same generic text that many SYSTEM entries in Register
            // also use, so the player sees the same wording for both cases.
            message = SYSTEM_ERROR_MESSAGE;
        }

        // デバッグモードまたはシステムエラーの場合はステータスを追記
        if (StaticData.Instance.EnabledDebugMode || IsSystemError(status))
        {
            // The || short-circuits, so IsSystemError and its second lookup only run when debug
            // mode is off. Example: ERRORS_DECK_SHORTCOST is SYSTEM, so outside debug mode the
            // result is the generic text followed by a blank line and "[ERRORS_DECK_SHORTCOST]".
            // Enum-to-string gives the member name, or the bare number for a value with no enum
            // member.
            message += "\n\n[" + status + "]";
        }

        // Entries registered with an empty message come back as an empty string outside debug
        // mode. In debug mode they contain only the two line breaks and the bracketed status name.
        return message;
    }

    /// <summary>
    /// ステータスと表示するメッセージの対応表を作成する
    /// </summary>
    private static void Register()
    {
        // Each call registers status, type and message in that order. Because Add ignores a status
        // it has already seen, the first line for a given status wins. Moving or duplicating a
        // line can therefore change which text and type take effect.
        Add(APIStatus.STATUS_EMPTY, APIStatusType.NORMAL, "找不到此狀態。");
        // These first entries describe failures found on the client side (JSON parsing, bad
        // response text, exceptions) rather than error codes from the server. They share the table
        // and lookup path with server errors.
        Add(APIStatus.UNREGISTER_ERROR, APIStatusType.SYSTEM, "客戶端發生不明的錯誤。");
        Add(APIStatus.JSON_INVALID, APIStatusType.SYSTEM, "JSON解析錯誤。");
        Add(APIStatus.RESPONSE_TEXT_INVALID, APIStatusType.NORMAL, "回應的資料不正確。");
        Add(APIStatus.JSON_PARSING_PHASE_EXCEPTION, APIStatusType.SYSTEM, "出現預期外的錯誤。");
        // For these transport and login entries, the message text is the status name itself, so
        // the player sees the identifier rather than a sentence.
        Add(APIStatus.HTTP_STATUS_CODE, APIStatusType.NORMAL, "HTTP_STATUS_CODE");
        Add(APIStatus.WEB_EXCEPTION, APIStatusType.NORMAL, "WEB_EXCEPTION");
        Add(APIStatus.EXCEPTION, APIStatusType.NORMAL, "EXCEPTION");
        Add(APIStatus.FACEBOOK_LOGIN_ERROR, APIStatusType.NORMAL, "FACEBOOK_LOGIN_ERROR");
        Add(APIStatus.TWITTER_LOGIN_ERROR, APIStatusType.NORMAL, "TWITTER_LOGIN_ERROR");
        Add(APIStatus.LINE_LOGIN_ERROR, APIStatusType.NORMAL, "LINE_LOGIN_ERROR");
        Add(APIStatus.LOCATION_INVALID, APIStatusType.NORMAL, "LOCATION_INVALID");
        Add(APIStatus.PARAMETER_INVALID, APIStatusType.NORMAL, "發出請求的參數錯誤。");
        // Messages can contain "\n" line breaks for layout. GetMessage adds its own "\n\n" before
        // the status tag, so that tag lands on a separate paragraph below this text.
        Add(APIStatus.MISMATCH_PLAYERID, APIStatusType.SYSTEM, "發生預期外的錯誤，請與客服聯絡\n\n・請將錯誤發生的操作過程紀錄。\n・並將這個畫面截圖並附上。");
        Add(APIStatus.ERRORS_ADDDEVICE_INVALIDPASSCODE, APIStatusType.NORMAL, "輸入的繼承碼錯誤，請再次確認。");
        Add(APIStatus.ERRORS_ADDDEVICE_NOSUCHFACEBOOKID, APIStatusType.NORMAL, "沒有找到指定的FB帳號，請再度確認。");
        Add(APIStatus.ERRORS_ADDDEVICE_NOSUCHICANID, APIStatusType.NORMAL, "歡迎來到逆轉奧賽羅尼亞。");
        Add(APIStatus.ERRORS_ADDDEVICE_PASSCODEEXPIRED, APIStatusType.NORMAL, "輸入的繼承碼已經超過期限，請使用新的繼承碼。");
        // Many SYSTEM entries reuse SYSTEM_ERROR_MESSAGE. They differ from one another only by the
        // bracketed status name that GetMessage appends for SYSTEM entries.
        Add(APIStatus.ERRORS_BATTLENO_INVALIDFORMAT, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_BATTLENO_NOTMATCHLASTPLAY, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_BATTLESTART_CANNOTPLAYFIRSTPLAYSTAGE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_BATTLESTART_NOSUCHSTAGE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_BATTLESTART_OUTOFSCHEDULE, APIStatusType.NORMAL, "現在無法挑戰此活動，請留意開始時間。");
        Add(APIStatus.ERRORS_BATTLESTART_SHORTSTAMINA, APIStatusType.NORMAL, "體力不足。");
        Add(APIStatus.ERRORS_BATTLESTART_TITANCONQUESTED, APIStatusType.NORMAL, "所有的巨神都被打倒了、無法再參加活動。期待您下次再前來挑戰。。");
        Add(APIStatus.ERRORS_BATTLESTART_TITANUSERCONQUESTLIMIT, APIStatusType.NORMAL, "已經無法再挑戰這個巨神了。期待您下次再前來挑戰。");
        Add(APIStatus.ERRORS_BUYITEM_LIMITCOUNT, APIStatusType.NORMAL, "可購入數量已達上限、無法繼續購買。");
        Add(APIStatus.ERRORS_CARD_NOCARD, APIStatusType.NORMAL, "指定角色不存在。");
        Add(APIStatus.ERRORS_CARDBOX_INVALIDCARDLEVEL, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_CARDBOX_NOSUCHCARD, APIStatusType.SYSTEM, "指定棋子不存在。請重新啟動遊戲後再確認一次。");
        Add(APIStatus.ERRORS_CONSUMEVC_SHORTAGEVC, APIStatusType.SYSTEM, "必要的星石數量超過了目前持有數量。請確認數量後重新嘗試。");
        Add(APIStatus.ERRORS_CREATEPASSCODE_FAILURE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_CREATESESSION_INVALIDCHECKSUM, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        // This text is identical to the one registered for ERRORS_SESSION_INVALID further down, so
        // changing one without the other makes the two session errors read differently.
        Add(APIStatus.ERRORS_CREATESESSION_INVALIDUUID, APIStatusType.SYSTEM, "可能因為已在其他裝置繼承資料或其他的原因使本裝置的資料無效、無法進行遊玩。若您進行過資料繼承設定、於本裝置再次進行資料繼承便可繼續遊玩。");
        Add(APIStatus.ERRORS_CREATEUUID_ALREADYEXISTUSERID, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_DECK_CARDSETLIMITOVER, APIStatusType.SYSTEM, "還有超過使用限制數量的棋子。請將該棋子移出後重新嘗試。");
        Add(APIStatus.ERRORS_DECK_DECK1CANNOTREMOVE, APIStatusType.SYSTEM, "編組No.1無法被刪除。");
        Add(APIStatus.ERRORS_DECK_INVALIDPARAM, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_DECK_NOLEADERINLIST, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_DECK_NOSUCHDECK, APIStatusType.NORMAL, "找不到指定的編組。");
        Add(APIStatus.ERRORS_DECK_SHORTCARDCOUNT, APIStatusType.NORMAL, "編組的棋子數量不足16枚。請再次嘗試。");
        Add(APIStatus.ERRORS_DECK_SHORTCOST, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_EVOITEM_NOEVOITEM, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_EVOLUTIONCARD_CANNOTEVOLVE, APIStatusType.SYSTEM, "這名角色無法進化。");
        Add(APIStatus.ERRORS_EVOLUTIONCARD_INVALIDCOST, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_EVOLUTIONCARD_INVALIDELEMENT, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_EVOLUTIONCARD_SHORTEVOITEM, APIStatusType.SYSTEM, "必要的進化道具不足。請重新啟動遊戲後再確認一次。");
        Add(APIStatus.ERRORS_EVOLUTIONCARD_SHORTLEVEL, APIStatusType.SYSTEM, "這名角色的Lv尚未達到最高、無法進化。");
        Add(APIStatus.ERRORS_FIRSTPLAY_INVALIDLOGID, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_FIRSTPLAY_INVALIDSTEP, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_FRIEND_ALREADYFRIEND, APIStatusType.NORMAL, "已經成為戰友了。");
        Add(APIStatus.ERRORS_FRIEND_CANNOTFRIENDYOURSELF, APIStatusType.NORMAL, "無法跟自己成為戰友。");
        Add(APIStatus.ERRORS_FRIEND_MAXFRIENDCOUNTFROM, APIStatusType.NORMAL, "自己的戰友數量已達上限、無法增加戰友。");
        Add(APIStatus.ERRORS_FRIEND_MAXFRIENDCOUNTTO, APIStatusType.NORMAL, "對方的戰友數量已達上限、無法成為戰友。");
        Add(APIStatus.ERRORS_FRIENDREQUEST_NOHELPER, APIStatusType.NORMAL, "對方沒有設定協力者、無法成為戰友。");
        Add(APIStatus.ERRORS_GACHA_EXPIRED, APIStatusType.NORMAL, "這個轉蛋已結束販賣。");
        Add(APIStatus.ERRORS_GACHA_INVALIDTYPE, APIStatusType.SYSTEM, "現在無法抽這個轉蛋。請重新啟動遊戲後再嘗試一次。");
        Add(APIStatus.ERRORS_GACHA_NOTHINGTOCHOICE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_GACHA_OVERLIMITPERDAY, APIStatusType.NORMAL, "本日的轉蛋使用次數已達上限。請等候次數重置。");
        Add(APIStatus.ERRORS_GACHA_SHORTAGEVC, APIStatusType.SYSTEM, "星石數量不足。請確認數量後再次確認。");
        Add(APIStatus.ERRORS_GACHA_SHORTGOLD, APIStatusType.SYSTEM, "金幣數量不足。請重新啟動遊戲後再次確認。");
        // A NORMAL entry whose text is phrased as a question. It is returned like any other
        // message, and the status is appended to it only in debug mode.
        Add(APIStatus.ERRORS_GENERATESESSION_EXISTSOTHERSESSION, APIStatusType.NORMAL, "您上次已在別的裝置登入。是否要將另一台裝置登出重新在這個裝置登入？");
        // The "XXXX" inside this text is stored and returned verbatim. Nothing in this class
        // replaces it.
        Add(APIStatus.ERRORS_GENERATESESSION_INVALIDUSER, APIStatusType.SYSTEM, "此帳號「XXXX」已被登出。如果您對此沒有印象請前往客服查詢。");
        Add(APIStatus.ERRORS_HELPER_ALREADYUSETOKEN, APIStatusType.SYSTEM, "指定的協力者無法參加。請重新選擇。");
        Add(APIStatus.ERRORS_HELPER_INVALIDTOKEN, APIStatusType.SYSTEM, "指定的協力者無法參加。請重新選擇。");
        // Maintenance is typed SYSTEM, so its two-line text always gets the status tag appended,
        // even outside debug mode.
        Add(APIStatus.ERRORS_MAINTENANCE, APIStatusType.SYSTEM, "伺服器維護中。\n敬請耐心等候。");
        Add(APIStatus.ERRORS_MEMBER_FACEBOOKALREADYLINKED, APIStatusType.NORMAL, "指定的Facebook帳號已經和其他遊戲帳號連動。是否要進行解除、與目前的帳號連動嗎？");
        Add(APIStatus.ERRORS_MEMBER_FACEBOOKLINK, APIStatusType.NORMAL, "與Facebook的連動失敗。請稍後一段時間再次嘗試。");
        Add(APIStatus.ERRORS_MEMBER_NOUSER, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_MESSAGE_NOFRIENDREQUEST, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_MESSAGE_NOMESSAGE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_MESSAGE_NOSUCHMESSAGE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_MESSAGE_NOSUCHTYPE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_POWERUPCARD_ALREADYMAXLEVEL, APIStatusType.SYSTEM, "這名角色已經為Lv‧技能Lv‧連繫技能Lv皆為最大的狀態。請重新啟動遊戲後再次確認。");
        Add(APIStatus.ERRORS_POWERUPCARD_CALCEXPWRONG, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_POWERUPCARD_CALCGOLDWRONG, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_POWERUPCARD_CALCSKILL1LVUPRATEWRONG, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_POWERUPCARD_CALCSKILL2LVUPRATEWRONG, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_POWERUPCARD_INCLUDEBUSY, APIStatusType.SYSTEM, "包含在編組裡的棋子無法做為強化素材。請重新啟動遊戲後再次確認。");
        Add(APIStatus.ERRORS_POWERUPCARD_INCLUDEPROTECTED, APIStatusType.SYSTEM, "設定保護中的角色無法做為強化素材。請重新啟動遊戲後再次確認。");
        Add(APIStatus.ERRORS_POWERUPCARD_MATERIALCONTAINSBASE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_POWERUPCARD_SHORTGOLD, APIStatusType.SYSTEM, "金幣不足。請重新啟動遊戲後再次確認。");
        Add(APIStatus.ERRORS_PURCHASE_ALREADYCANCELLED, APIStatusType.NORMAL, "此筆交易被Google商店取消了。請確認Google的帳號資訊。");
        Add(APIStatus.ERRORS_PURCHASE_NOSUCHPRODUCTID, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_PURCHASE_RECEIPTALREADYUSED, APIStatusType.NORMAL, "此筆交易已正常完成。");
        Add(APIStatus.ERRORS_PURCHASE_RECEIPTCHECKFAILURE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        // UNKNOWN entries count as non-system for IsSystemError, so they behave like NORMAL
        // entries when GetMessage decides whether to append the status.
        Add(APIStatus.ERRORS_PVPBATTLE_ALREADYNOGAME, APIStatusType.UNKNOWN, "errors.pvpbattle.alreadynogame");
        // An empty message combined with UNKNOWN type means GetMessage returns an empty string
        // here unless debug mode is on. The same holds for the other string.Empty entries typed
        // UNKNOWN.
        Add(APIStatus.ERRORS_PVPBATTLE_NOPENALTY, APIStatusType.UNKNOWN, string.Empty);
        Add(APIStatus.ERRORS_PVPBATTLE_NOSUCHTYPE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_PVPBATTLE_NOTYETABSOLVE, APIStatusType.UNKNOWN, string.Empty);
        Add(APIStatus.ERRORS_PVPBATTLE_OPPONENTPENALTYNOW, APIStatusType.UNKNOWN, string.Empty);
        // The generic system text is paired with NORMAL type here. The type, not the text, decides
        // the tag, so this entry shows no status name outside debug mode.
        Add(APIStatus.ERRORS_PVPBATTLE_PENALTYNOW, APIStatusType.NORMAL, SYSTEM_ERROR_MESSAGE);
        // Empty text with NORMAL type: outside debug mode, GetMessage returns an empty string for
        // this status.
        Add(APIStatus.ERRORS_PVPBATTLE_NOSUCHGAME, APIStatusType.NORMAL, string.Empty);
        Add(APIStatus.ERRORS_PVPBATTLENO_INVALIDFORMAT, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_PVPBATTLENO_NOTMATCHLASTPLAY, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_REGIST_CONFLICTRESULT, APIStatusType.UNKNOWN, string.Empty);
        Add(APIStatus.ERRORS_REGIST_NOSUCHSTATUS, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_REGIST_NOSUCHRESULT, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_REGIST_STRANGER, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_REGISTPROGRESS_NOSUCHSTATUS, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_SALECARD_INCLUDEBUSY, APIStatusType.SYSTEM, "包含在編組的棋子無法販賣。請先從編組裡排除。");
        Add(APIStatus.ERRORS_SALECARD_INCLUDEPROTECTED, APIStatusType.SYSTEM, "設定保護中的棋子無法販賣。請先解除保護。");
        Add(APIStatus.ERRORS_SALEEVOITEM_SHORTCOUNT, APIStatusType.SYSTEM, "販賣超過持有數量的進化道具。請重新確認個數。");
        Add(APIStatus.ERRORS_SESSION_EXPIRED, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_SESSION_INVALID, APIStatusType.SYSTEM, "可能因為已在其他裝置繼承資料或其他的原因使本裝置的資料無效、無法進行遊玩。若您進行過資料繼承設定、於本裝置再次進行資料繼承便可繼續遊玩。");
        Add(APIStatus.ERRORS_SETAGERANGE_NOSUCHRANGE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_START_STRANGER, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_TEXT_INCLUDENGWORD, APIStatusType.NORMAL, "包含禁止用語。請再試一次。");
        Add(APIStatus.ERRORS_TEXT_INVALIDCHARS, APIStatusType.NORMAL, "含有此裝置僅有的文字。請在刪除之後重新嘗試。");
        Add(APIStatus.ERRORS_TUTORIAL_INVALIDSTATUS, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_TUTORIAL_INVALIDSTEP, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_TUTORIAL_INVALIDVALUE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_TUTORIAL_NOTOOLARGE, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_UQID_INVALID, APIStatusType.NORMAL, "指定錯誤玩家ID。請輸入正確的玩家ID。");
        Add(APIStatus.ERRORS_UQID_INVALIDFORMAT, APIStatusType.NORMAL, "指定錯誤玩家ID。請輸入正確的玩家ID。");
        Add(APIStatus.ERRORS_USEITEM_INVALIDCOUNT, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_USEITEM_NOSUCHITEM, APIStatusType.SYSTEM, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_USEITEM_NOUSABLEITEM, APIStatusType.SYSTEM, "無法使用此道具。請重新啟動遊戲後再次確認。");
        Add(APIStatus.ERRORS_USEITEM_SHORTCOUNT, APIStatusType.SYSTEM, "必要道具數量不足。請重新啟動遊戲後再次確認。");
        Add(APIStatus.ERRORS_RECOVERY_STAMINAALREADYMAX, APIStatusType.NORMAL, "體力已經回復到最大");
        // Another pairing of the generic system text with NORMAL type, so no status tag is shown
        // outside debug mode.
        Add(APIStatus.ERRORS_SAKASHOPLAYERTOKEN_EXPIRED, APIStatusType.NORMAL, SYSTEM_ERROR_MESSAGE);
        Add(APIStatus.ERRORS_VC_ALREADYVCLIMIT, APIStatusType.NORMAL, "可購買數量已達上限、無法繼續購買。");
        // The text is specific to this status, but it is typed SYSTEM, so the status name is still
        // appended after it.
        Add(APIStatus.ERRORS_PVPBATTLE_INVALIDCOLOSSEUMID, APIStatusType.SYSTEM, "發生錯誤。請重新啟動遊戲後再次確認。");
        Add(APIStatus.ERRORS_PVPBATTLE_COLOSSEUMOUTOFSCHEDULE, APIStatusType.NORMAL, "此鬥技場已結束");
        Add(APIStatus.ERRORS_PVPBATTLE_COLOSSEUMSHORTCLASS, APIStatusType.NORMAL, "參加鬥技場門檻之需要階級不足");
        Add(APIStatus.ERRORS_ADDDEVICE_PASSCODEALREADYUSED, APIStatusType.NORMAL, "無法變更裝置。此繼承碼已使用過。");
        Add(APIStatus.ERRORS_ADDDEVICE_REACHLIMITADDDEVICE, APIStatusType.NORMAL, "本月已無法再使用繼承碼進行資料繼承。\n請多加留意。\n\n※透過社群帳號連動的資料繼承沒有次數限制。");
        Add(APIStatus.ERRORS_ADDDEVICE_UNAVAILABLE, APIStatusType.NORMAL, "目前無法變更裝置。請過一段時間後再度嘗試。");
        Add(APIStatus.ERRORS_ACTIVATEDEVICE_ACTIVATETOKENEXPIRED, APIStatusType.NORMAL, "登入碼失效。\n請重新登入或是重新開啟APP。");
        Add(APIStatus.ERRORS_LILIA_INVALIDNO, APIStatusType.NORMAL, "莉莉亞導航的號碼不正確。");
        Add(APIStatus.ERRORS_LILIA_INVALIDVALUE, APIStatusType.NORMAL, "莉莉亞導航的參數不正確。");
        Add(APIStatus.ERRORS_PURCHASE_ALREADYSYNC, APIStatusType.NORMAL, "購買處理已與伺服器同步。");
        Add(APIStatus.ERRORS_BATTLESTART_BONUSOUTOFSCHEDULE, APIStatusType.NORMAL, "在對戰獎勵排程時間外無法進行對戰。");
        Add(APIStatus.ERRORS_PVPBATTLE_BONUSOUTOFSCHEDULE, APIStatusType.NORMAL, "在PvP對戰獎勵排程時間外無法進行對戰。");
        // The multi-line SYSTEM text is followed by the appended status tag, so the bracketed
        // identifier appears as the last paragraph of the dialog.
        Add(APIStatus.ERRORS_UPDATESAKASHOTOKEN_OTHERID, APIStatusType.SYSTEM, "發生預期外的錯誤。煩請附加以下資訊、向客服進行回報。\n\n・請盡可能地敘述是在進行什麼樣的操作時發生的。\n・回報時請附加此錯誤畫面的擷圖。");
        Add(APIStatus.ERRORS_DECK_CUPOUTOFSCHEDULE, APIStatusType.NORMAL, "現在不是獎杯戰專用編組的使用期間。");
        Add(APIStatus.ERRORS_CUPINFO_CUPOUTOFSCHEDULE, APIStatusType.NORMAL, "非獎杯戰期間無法取得資料。");
        Add(APIStatus.ERRORS_RANKING_CUPOUTOFSCHEDULE, APIStatusType.NORMAL, "非取得排名期間、無法取得獎杯戰的排名。");
        Add(APIStatus.ERRORS_MATCHING_CANNOTJOIN, APIStatusType.NORMAL, "目前此對戰活動受到限制。");
        Add(APIStatus.ERRORS_PVPBATTLE_NOTALLOWNPC, APIStatusType.NORMAL, "對戰玩家無效、無法進行對戰。請再試一次。");
        Add(APIStatus.ERRORS_PVPBATTLE_INVALIDCUPID, APIStatusType.NORMAL, "獎杯戰資料無效、無法進行對戰。請再試一次。");
        Add(APIStatus.ERRORS_PVPBATTLE_CUPOUTOFSCHEDULE, APIStatusType.NORMAL, "非獎杯戰的對戰期間、無法開始對戰。");
        Add(APIStatus.ERRORS_PURCHASE_REACHLIMITSALETIMES, APIStatusType.NORMAL, "購買次數已達上限、無法購買。");
        Add(APIStatus.ERRORS_GACHA_VCCOUNTWRONG, APIStatusType.NORMAL, "無法使用轉蛋。請過一段時間後再次嘗試。");
        Add(APIStatus.ERRORS_BUYCARD_NOSUCHGOODS, APIStatusType.NORMAL, "找不到此商品。");
        Add(APIStatus.ERRORS_BUYCARD_OUTOFSCHEDULE, APIStatusType.NORMAL, "此商品目前沒有販賣。");
        Add(APIStatus.ERRORS_BUYEVOITEM_NOSUCHGOODS, APIStatusType.NORMAL, "找不到此商品。");
        Add(APIStatus.ERRORS_BUYEVOITEM_OUTOFSCHEDULE, APIStatusType.NORMAL, "此商品目前沒有販賣。");
        Add(APIStatus.ERRORS_CONSUMEREVERSECOIN_SHORTAGEREVERSECOIN, APIStatusType.NORMAL, "消費的逆轉幣枚數超過目前持有數量。");
        Add(APIStatus.ERRORS_MEMBER_TWITTERLINK, APIStatusType.NORMAL, "與Twitter帳號連動失敗。請過一段時間之後再次嘗試。");
        Add(APIStatus.ERRORS_MEMBER_TWITTERALREADYLINKED, APIStatusType.NORMAL, "指定之Twitter帳號已和其他遊戲帳號進行連動。是否要解除後重新與目前使用帳號連結？");
        Add(APIStatus.ERRORS_MEMBER_LINELINK, APIStatusType.NORMAL, "與LINE帳號連動失敗。請過一段時間之後再次嘗試。");
        Add(APIStatus.ERRORS_MEMBER_LINEALREADYLINKED, APIStatusType.NORMAL, "指定之LINE帳號已和其他遊戲帳號進行連動。是否要解除後重新與目前使用帳號連結？");
        Add(APIStatus.ERRORS_ADDDEVICE_NOSUCHTWITTERID, APIStatusType.NORMAL, "指定之Twitter帳號並未與遊戲帳號連動。請確認是已連動完畢的Twitter帳號。");
        Add(APIStatus.ERRORS_ADDDEVICE_NOSUCHLINEID, APIStatusType.NORMAL, "指定之LINE帳號並未與遊戲帳號連動。請確認是已連動完畢的LINE帳號。");
        Add(APIStatus.ERRORS_TWITTER_INVALIDTOKEN, APIStatusType.NORMAL, "與Twitter帳號連動失敗。請先登出Twitter後再次嘗試。");
        Add(APIStatus.ERRORS_TWITTER_RATELIMIT, APIStatusType.NORMAL, "與Twitter帳號連動失敗。請過一段時間後再次嘗試。");
        // The battle and PvP versions of the deck cost and incomplete-deck errors are separate
        // statuses with identical text. Each one needs its own line here.
        Add(APIStatus.ERRORS_BATTLESTART_DECKCOSTOVER, APIStatusType.NORMAL, "編組Cost超過限制、無法開始。");
        Add(APIStatus.ERRORS_BATTLESTART_DECKINCOMPLETE, APIStatusType.NORMAL, "編組不完整、無法開始。");
        Add(APIStatus.ERRORS_PVPBATTLE_DECKCOSTOVER, APIStatusType.NORMAL, "編組Cost超過限制、無法開始。");
        Add(APIStatus.ERRORS_PVPBATTLE_DECKINCOMPLETE, APIStatusType.NORMAL, "編組不完整、無法開始。");
        Add(APIStatus.ERRORS_REBUILDDECK_LEADERINVALID, APIStatusType.NORMAL, "含有編組隊長。");
        Add(APIStatus.ERRORS_REBUILDDECK_DECKBUILDIMPOSSIBLE, APIStatusType.NORMAL, "將導致無法組成至少一個牌組時無法作為進化素材。");
        Add(APIStatus.ERRORS_EVOLUTIONCARD_MATERIALCONTAINSBASE, APIStatusType.NORMAL, "基底角色出現在素材角色清單內。");
        Add(APIStatus.ERRORS_EVOLUTIONCARD_INVALIDEVOLUTIONCARDID, APIStatusType.NORMAL, "找不到進化後的角色。");
        Add(APIStatus.ERRORS_EVOLUTIONCARD_SHORTCARD, APIStatusType.NORMAL, "消費的進化素材角色超過目前持有數量。");
        Add(APIStatus.ERRORS_EVOLUTIONCARD_INCLUDEPROTECTED, APIStatusType.NORMAL, "進化素材角色含有設定保護的棋子。");
        Add(APIStatus.ERRORS_GACHA_NOSUCHGACHA, APIStatusType.NORMAL, "找不到指定轉蛋。");
        Add(APIStatus.ERRORS_GACHA_NOTSUPPORTBINGO, APIStatusType.NORMAL, "指定的轉蛋不對應賓果。");
        Add(APIStatus.ERRORS_PVPBATTLE_TRIALDECKNOTAVAILABLE, APIStatusType.NORMAL, "無法使用體驗牌組進行的對戰。");
        Add(APIStatus.ERRORS_BUYCARD_REACHLIMITCOUNT, APIStatusType.NORMAL, "已達商品交換限制次數、無法交換。");
        Add(APIStatus.ERRORS_BUYEVENT_NOSUCHGOODS, APIStatusType.NORMAL, "在逆轉幣商店中找不到該商品。");
        Add(APIStatus.ERRORS_BUYEVENT_OUTOFSCHEDULE, APIStatusType.NORMAL, "此商品現在沒有販賣。");
        Add(APIStatus.ERRORS_BUYEVENT_ALREADYOPEN, APIStatusType.NORMAL, "已開放的活動無法再度交換。");
        Add(APIStatus.ERRORS_BUYEVENT_REACHLIMITCOUNT, APIStatusType.NORMAL, "已達商品購入限制次數、無法購買。");
        Add(APIStatus.ERRORS_MISSION_NOTOPEN, APIStatusType.NORMAL, "現在還不能進行任務。");
        Add(APIStatus.ERRORS_INVALID_MISSIONKIND, APIStatusType.NORMAL, "任務種類不正確。");
        Add(APIStatus.ERRORS_INVALID_MISSIONDATA, APIStatusType.NORMAL, "任務資訊不正確。");
        Add(APIStatus.ERRORS_MISSION_INVALIDSTATUS, APIStatusType.NORMAL, "任務狀態不正確。");
        Add(APIStatus.ERRORS_MISSION_OUTOFSCHEDULE, APIStatusType.NORMAL, "任務期間已過。");
        Add(APIStatus.ERRORS_MISSION_ALREADYCHANGED, APIStatusType.NORMAL, "已經替換過每日任務了。");
        Add(APIStatus.ERRORS_MISSION_INVALIDCHANGEID, APIStatusType.NORMAL, "每日任務的替換對象ID不正確。");
        Add(APIStatus.ERRORS_MISSION_ALREADYCLEARED, APIStatusType.NORMAL, "每日任務的替換對象已被完成。");
        Add(APIStatus.ERRORS_MISSION_INVALIDMISSIONID, APIStatusType.NORMAL, "任務ID不正確。");
        Add(APIStatus.ERRORS_MISSION_INVALIDMISSIONDATA, APIStatusType.NORMAL, "任務資料不正確。");
        Add(APIStatus.ERRORS_MISSION_INVALIDTOTALMISSIONNO, APIStatusType.NORMAL, "並非累積任務的對象編號。");
        Add(APIStatus.ERRORS_BATTLESTART_SHORTCLASS, APIStatusType.NORMAL, "參加活動所需階級不足。");
        Add(APIStatus.ERRORS_REFERENCE_INCLUDENOTHELD, APIStatusType.NORMAL, "含有尚未獲得角色的圖鑑資訊。");
        Add(APIStatus.ERRORS_RECEIVEGIFT_NOSUCHGIFTID, APIStatusType.NORMAL, "指定禮物ID不存在。");
        Add(APIStatus.ERRORS_CLASSMATCH_INVALIDSEASON, APIStatusType.NORMAL, "指定賽季不正確。");
        Add(APIStatus.ERRORS_CLASSMATCHMATCHING_OUTOFSCHEDULE, APIStatusType.NORMAL, "指定賽季或日期已結束。");
        Add(APIStatus.ERRORS_GACHA_INVALIDCLASS, APIStatusType.NORMAL, "階級已改變、無法再抽這個轉蛋。");
        Add(APIStatus.ERRORS_PVPBATTLE_INVALIDCLASSMATCHSEASON, APIStatusType.NORMAL, "指定賽季的格式不合。");
        Add(APIStatus.ERRORS_PVPBATTLE_INVALIDCLASSMATCHDATE, APIStatusType.NORMAL, "指定日期的格式不合。");
        Add(APIStatus.ERRORS_PVPBATTLE_CLASSMATCHSEASONOUTOFSCHEDULE, APIStatusType.NORMAL, "指定賽季已結束。");
        Add(APIStatus.ERRORS_STOCKDECK_NOSUCHDECKID, APIStatusType.NORMAL, "指定的ID不存在。");
        Add(APIStatus.ERRORS_STOCKDECK_NOSUCHDECKTYPE, APIStatusType.NORMAL, "指定的類型不存在。");
        Add(APIStatus.ERRORS_STOCKDECK_REACHLIMITSTOCKCNT, APIStatusType.NORMAL, "已達保存上限、但沒有可刪除的候選。（全部為登錄為最愛）");
        Add(APIStatus.ERRORS_STOCKDECK_CUPOUTOFSCHEDULE, APIStatusType.NORMAL, "不在獎杯戰的排程範圍內。");
        Add(APIStatus.ERRORS_STOCKDECK_NOSUCHDECKNO, APIStatusType.NORMAL, "指定編組編號不存在。");
        Add(APIStatus.ERRORS_STOCKDECK_INVALIDNAME, APIStatusType.NORMAL, "編組名稱不正確。");
        Add(APIStatus.ERRORS_DECK_INVALIDNAME, APIStatusType.NORMAL, "編組名稱內含有無法使用的文字、無法進行保存、請再試一次。");
        Add(APIStatus.ERROES_BUYCARD_SHORTCLASS, APIStatusType.NORMAL, "購入商品所需的階級不足。");
        Add(APIStatus.ERRORS_CONSUMEBATTLECOIN_SHORTAGEBATTLECOIN, APIStatusType.NORMAL, "消費的對戰幣超過目前持有數量。");
        Add(APIStatus.ERRORS_SETHELPER_INVALIDELEMENT, APIStatusType.NORMAL, "協力者角色的屬性不正確。");
        Add(APIStatus.ERRORS_STOCKDECK_INVALIDALLCARD, APIStatusType.NORMAL, "所有角色無效、無法讀取。");
        Add(APIStatus.ERRORS_BATTLE_INVALIDCOLOSSEUMID, APIStatusType.NORMAL, "鬥技場ID不正確。");
        Add(APIStatus.ERRORS_BATTLESTART_CLASSOUTOFRANGE, APIStatusType.NORMAL, "參加活動所需階級不足。");
        Add(APIStatus.ERRORS_BATTLESTART_RANKOUTOFRANGE, APIStatusType.NORMAL, "參加活動所需Rank不足。");
        Add(APIStatus.ERRORS_BATTLESTART_AGAINSTOFFICIALRULE, APIStatusType.NORMAL, "違反參加活動之官方規則。");
        // Two different statuses (this one and its PvP counterpart below) carry the same text.
        // Editing one leaves the other unchanged.
        Add(APIStatus.ERRORS_BATTLESTART_ASSETUNMATCHED, APIStatusType.NORMAL, "資料已更新。將回到標題畫面下載最新的資料。");
        Add(APIStatus.ERRORS_PVPBATTLESTART_CLASSOUTOFRANGE, APIStatusType.NORMAL, "參加活動所需階級不足");
        Add(APIStatus.ERRORS_PVPBATTLESTART_RANKOUTOFRANGE, APIStatusType.NORMAL, "參加活動所需Rank不足。");
        Add(APIStatus.ERRORS_PVPBATTLESTART_AGAINSTOFFICIALRULE, APIStatusType.NORMAL, "違反參加活動之官方規則。");
        Add(APIStatus.ERRORS_PVPBATTLESTART_ASSETUNMATCHED, APIStatusType.NORMAL, "資料已更新。將回到標題畫面下載最新的資料。");
        Add(APIStatus.ERRORS_FAVORITE_INVALIDCARDCOUNT, APIStatusType.NORMAL, "指定最愛的棋子數量必須要在1個以上6個以下。");
        Add(APIStatus.ERRORS_POWERUPCARD_INCLUDEFAVORITE, APIStatusType.NORMAL, "素材角色中含有設定為最愛的棋子。");
        Add(APIStatus.ERRORS_EVOLUTIONCARD_INCLUDEFAVORITE, APIStatusType.NORMAL, "進化素材角色中含有設定為最愛的棋子。");
        Add(APIStatus.ERRORS_SALECARD_INCLUDEFAVORITE, APIStatusType.NORMAL, "販賣的角色中含有設為最愛的棋子。");
        Add(APIStatus.ERRORS_BATTLE_CLASSUNDECIDED, APIStatusType.NORMAL, "參加活動所需的階級未判定。");
        Add(APIStatus.ERRORS_PVPBATTLE_CLASSUNDECIDED, APIStatusType.NORMAL, "參加活動所需的階級未判定。");
        Add(APIStatus.ERRORS_PVPBATTLE_REACHLIMITBATTLECNT, APIStatusType.NORMAL, "已達對戰次數上限、無法執行。");
        Add(APIStatus.ERRORS_STAMP_NOSTAMP, APIStatusType.NORMAL, "資料內不存在的貼圖。");
        Add(APIStatus.ERRORS_STAMPSAVE_STAMPDUPLICATED, APIStatusType.NORMAL, "同樣的貼圖被指定在複數場所。");
        Add(APIStatus.ERRORS_STAMPSAVE_NOSUCHSTAMP, APIStatusType.NORMAL, "指定了未持有的貼圖。");
        // Several out-of-schedule statuses share this text. Each is still a separate key and must
        // be edited separately.
        Add(APIStatus.ERRORS_BWMATCHINFO_BWMATCHOUTOFSCHEDULE, APIStatusType.NORMAL, "指定的黑白對抗ID已結束。");
        Add(APIStatus.ERRORS_BWMATCHFRIEND_BWMATCHOUTOFSCHEDULE, APIStatusType.NORMAL, "指定的黑白對抗ID已結束。");
        Add(APIStatus.ERRORS_BWMATCHFRIEND_NOSUCHTEAM, APIStatusType.NORMAL, "指定的隊伍不存在。");
        Add(APIStatus.ERRORS_BWMATCHJOIN_BWMATCHOUTOFSCHEDULE, APIStatusType.NORMAL, "指定的黑白對抗ID已結束。");
        Add(APIStatus.ERRORS_BWMATCHJOIN_NOSUCHTEAM, APIStatusType.NORMAL, "指定的隊伍不存在。");
        Add(APIStatus.ERRORS_BWMATCHJOIN_ALREADYJOIN, APIStatusType.NORMAL, "已經參加黑白對抗隊伍了。");
        Add(APIStatus.ERRORS_RANKING_BWMATCHOUTOFSCHEDULE, APIStatusType.NORMAL, "指定的黑白對抗ID已結束。");
        Add(APIStatus.ERRORS_PVPBATTLESTART_AGAINSTDECKTYPE, APIStatusType.NORMAL, "非指定的編組類型。");
        Add(APIStatus.ERRORS_PVPBATTLE_INVALIDBWMATCHID, APIStatusType.NORMAL, "指定的黑白對抗ID不正確。");
        Add(APIStatus.ERRORS_PVPBATTLE_BWMATCHOUTOFSCHEDULE, APIStatusType.NORMAL, "指定的黑白對抗ID已結束。");
        Add(APIStatus.ERRORS_POWERUPCARD_CALCHPPLUSWRONG, APIStatusType.NORMAL, "客戶端計算的HP追加加算值與伺服器不符合。");
        Add(APIStatus.ERRORS_POWERUPCARD_CALCATTACKPLUSWRONG, APIStatusType.NORMAL, "客戶端計算的攻擊力追加加算值與伺服器不符合。");
        Add(APIStatus.ERRORS_BATTLESTART_UNAVAILABLESTAGE, APIStatusType.NORMAL, "此用戶不適用此關卡。");
        Add(APIStatus.ERRORS_ENEMYDECK_NOSUCHSTAGE, APIStatusType.NORMAL, "指定的關卡沒有編組情報。");
        Add(APIStatus.ERRORS_OTHELLOTO_OUTOFSCHEDULE, APIStatusType.NORMAL, "現在不是奧賽羅機舉行期間。");
        Add(APIStatus.ERRORS_GACHA_INVALIDOTHELLOTOSEASON, APIStatusType.NORMAL, "指定的賽季不正確。");
        Add(APIStatus.ERRORS_GACHA_NOSUCHOTHELLOTO, APIStatusType.NORMAL, "指定的賽季沒有開放奧賽羅機。");
        Add(APIStatus.ERRORS_GACHA_SHORTOTHELLOTOTICKET, APIStatusType.NORMAL, "奧賽羅機票券不足。");
        Add(APIStatus.ERRORS_GACHA_NOTAVAILABLEOTHELLOTOGACHA, APIStatusType.NORMAL, "沒有目前的票券數能抽的轉蛋。");
        Add(APIStatus.ERRORS_GAINOTHELLOTOTICKET_CANNOTGAINOTHERSEASON, APIStatusType.NORMAL, "除了目前的賽季票券以外無法發放。");
        Add(APIStatus.ERRORS_GAINOTHELLOTOTICKET_CANNOTCONSUMEOTHERSEASON, APIStatusType.NORMAL, "除了目前的賽季票券以外無法消費。");
        Add(APIStatus.ERRORS_BATTLE_INVALIDTOWERSEASON, APIStatusType.NORMAL, "指定的塔賽季不存在。");
        Add(APIStatus.ERRORS_COLLABO_OUTOFSCHEDULE, APIStatusType.NORMAL, "合作期間已結束。");
        Add(APIStatus.ERRORS_COLLABO_STORENOTFOUND, APIStatusType.NORMAL, "尋找不到附近的店鋪。\n\n請確認裝置的定位情報已開啟。");
        Add(APIStatus.ERRORS_COLLABO_ALREADYBOUGHT, APIStatusType.NORMAL, "這個商品已經購買過了。");
        Add(APIStatus.ERRORS_COLLABO_NOSUCHBOUGHTTYPE, APIStatusType.NORMAL, "商品不存在。");
        Add(APIStatus.ERRORS_COLLABO_NOCHECKIN, APIStatusType.NORMAL, "打卡有效時間已過。請再次打卡。");
        Add(APIStatus.ERRORS_NOTIFICATION_CLASSUNDECIDED, APIStatusType.NORMAL, "跨月後目前尚未判定前賽季的最高到達階級。");
        Add(APIStatus.ERRORS_NOTIFICATION_NOTNOTIFICATIONTARGET, APIStatusType.NORMAL, "沒有能夠設定通知的角色。");
        Add(APIStatus.ERRORS_NOTIFICATION_REACHLIMITCOUNT, APIStatusType.NORMAL, "設定通知已達上限。");
        Add(APIStatus.ERRORS_NOTIFICATION_ALREADYSET, APIStatusType.NORMAL, "已經設定了通知、無法重複設定。");
        Add(APIStatus.ERRORS_NOTIFICATION_NOSUCHNOTIFICATION, APIStatusType.NORMAL, "沒有設定通知、無法進行解除。");
        // The custom battle statuses follow and are all typed NORMAL, so their text is shown
        // without the status tag outside debug mode.
        Add(APIStatus.ERRORS_CUSTOMBATTLE_CANNOTJOIN, APIStatusType.NORMAL, "無法創立大賽或參加。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_ALREADYJOIN, APIStatusType.NORMAL, "正在參加申請～對戰期間的自訂大賽時、無法創立或參加其他大賽。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_NOSUCHTAG, APIStatusType.NORMAL, "標籤不正確。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_NOSUCHBORADID, APIStatusType.NORMAL, "盤面ID不被許可。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_INVALIDCAPACITYUSERNUM, APIStatusType.NORMAL, "超過最大參加人數。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_INVALIDENTRYDURATIONMIN, APIStatusType.NORMAL, "超過指定申請期間範圍。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_ENTRYOUTOFSCHEDULE, APIStatusType.NORMAL, "指定的自訂大賽不在申請期間。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_ALREADYCANCELED, APIStatusType.NORMAL, "大賽已中止。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_ALREADYFULL, APIStatusType.NORMAL, "參加人數已達上限、無法參加。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_INVALIDPASSWORD, APIStatusType.NORMAL, "暗號不正確、無法參加。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_NOTJOIN, APIStatusType.NORMAL, "沒有參加過指定的大賽。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_NOTPROMOTER, APIStatusType.NORMAL, "非指定之大賽的主辦者。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_SHORTMEMBER, APIStatusType.NORMAL, "未達最低舉辦人數。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_TICKEROUTOFSCHEDULE, APIStatusType.NORMAL, "非可獲得快報的期間（申請～對戰期間）。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_DUPLICATEREQUEST, APIStatusType.NORMAL, "重覆請求。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_NOSUCHID, APIStatusType.NORMAL, "找不到指定的大賽。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_INFOUPDATEUNAVAILABLE, APIStatusType.NORMAL, "非可取得更新情報的期間（申請～對戰開始5分鐘後期間）。");
        Add(APIStatus.ERRORS_RANKING_CUSTOMBATTLEOUTOFSCHEDULE, APIStatusType.NORMAL, "非可取得排名的期間（對戰期間 or 結果發表期間）。");
        Add(APIStatus.ERRORS_RANKING_CUSTOMBATTLENOGAME, APIStatusType.NORMAL, "因大賽未成立、無法在結果發表期間顯示排名。");
        Add(APIStatus.ERRORS_CUSTOMBATTLE_NOPRIZE, APIStatusType.NORMAL, "目前沒有可收取的報酬。");
        Add(APIStatus.ERRORS_PVPBATTLE_INVALIDCUSTOMBATTLEID, APIStatusType.NORMAL, "指定之大賽ID無效。");
        Add(APIStatus.ERRORS_PVPBATTLE_CUSTOMBATTLEOUTOFSCHEDULE, APIStatusType.NORMAL, "非對戰期間。");
        Add(APIStatus.ERRORS_EVENTCOIN_OUTOFSCHEDULE, APIStatusType.NORMAL, "非活動幣舉辦期間。");
        Add(APIStatus.ERRORS_GACHA_SHORTEVENTCOIN, APIStatusType.NORMAL, "活動幣不足。");
        Add(APIStatus.ERRORS_EVENTCOIN_BUYGOODS_REACHLIMITCOUNT, APIStatusType.NORMAL, "已達商品購入限制次數、無法購買。");
        Add(APIStatus.ERRORS_CONSUMEEVENTCOIN_CANNOTCONSUMEOTHEREVENTCOINID, APIStatusType.NORMAL, "除了舉辦中的活動幣以外無法消費。");
        // The last registration. A new status is added by appending one Add line. Until it is
        // added, GetMessage falls back to the generic error text and IsSystemError returns false
        // for it.
        Add(APIStatus.ERRORS_GAINEVENTCOIN_CANNOTGAINOTHEREVENTCOINID, APIStatusType.NORMAL, "除了舉辦中的活動幣以外無法發送。。");
    }

    /// <summary>
    /// ステータスと表示するメッセージの対応表に新しいエントリを追加する
    /// ただし、すでに追加済みのステータスの場合は何もしない
    /// </summary>
    /// <param name="status">登録する通信状態情報</param>
    /// <param name="type">システムエラーか通常エラーか</param>
    /// <param name="message">辞書登録するメッセージ</param>
    private static void Add(APIStatus status, APIStatusType type, string message)
    {
        // Duplicates are skipped silently rather than overwritten or rejected, which is what makes
        // the first registration of a status the one that sticks.
        if (mTable.ContainsKey(status))
        {
            return;
        }

        // The APIStatusInfo constructor takes message before type, the reverse of this method's
        // own parameter order, so keep the two in step when editing this call.
        APIStatusInfo info = new APIStatusInfo(status, message, type);
        // Indexer assignment is used here. The guard above guarantees the key is new, so this line
        // only ever inserts and never replaces an existing entry.
        mTable[status] = info;
    }
}
