/*
 * Stores device-wide and per-user settings in Unity PlayerPrefs behind typed properties and
 * getter/setter pairs. Key names come from properties rather than constants because several embed
 * an id read at call time: the current user's id from UserManager, the session user id or the
 * server type. The same call can therefore read a different slot after a user switch. When no user
 * is loaded, the login bonus key falls back to the id last written through UserId. Some setters
 * flush to disk with Save at once; others leave the write pending until a later Save.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Prefs
{
    public static class UserPrefs
    {
        // Wordings.
        public static string KEY_DEBUG_USER_ID
        {
            get
            {
                // Appending the server type keeps a separate debug user id for each server, so
                // switching servers does not pick up another server's id.
                return "DebugUserId_" + ApplicationSettings.ServerType;
            }
        }

        public static string KEY_USER_ID { get { return "_reversi_user_id_"; } }
        // PlayerPrefs はタイトルをまたぐ
        // ユーザが変わった場合は以下のtimeは削除する必要がある
        // ログボチェック時間
        public static string KEY_LOGIN_BONUS_NEXT_CHECK_TIME
        {
            get
            {
                // 今のuserIdを取得
                ulong userId = UserManager.Instance.User.UserId;

                // userがnullだったら最後に記録してあるuserId
                if (userId <= 0)
                {
                    // A ulong cannot be negative, so the test above only catches 0 (no user
                    // loaded). The id saved by the UserId setter is used instead, and if that is
                    // also missing the key ends in 0.
                    userId = UserId;
                }

                // For example, user 42 gives "_LOGIN_BONUS_NEXT_CHECK_TIME_CACHE_KEY_42", so each
                // user keeps their own next check time.
                return "_LOGIN_BONUS_NEXT_CHECK_TIME_CACHE_KEY_" + userId;
            }
        }
        // ニュース表示時間
        public static string KEY_NEWS_CHECKED_TIME { get { return "_DISPLAY_TIME_CACHE_KEY_"; } }
        // ReversiCh表示時間
        public static string KEY_REVERSI_CH_CHECKED_TIME { get { return "_REVERSI_CH_DISPLAY_TIME_CACHE_KEY_"; } }
        // PvP対戦で相手を検索する時用キー
        public static string KEY_INPUT_PVP_OPPENENT_USER_UQID { get { return "_KEY_INPUT_PVP_OPPENENT_USER_UQID_"; } }
        // 最後に使用したデッキ番号
        public static string KEY_LAST_USE_DECK_NO { get { return "_LAST_DECK_NO_"; } }

        // 引き継ぎ用アクティベートトークン.
        private static string KEY_CHANGE_DEVICE_ACTIVATE_TOKEN { get { return "_KEY_CHANGE_DEVICE_ACTIVATE_TOKEN_"; } }

        // 引継ぎ開始のためリダイレクト済み.
        private static string KEY_SAKASHO_CHANGE_DEVICE_STARTED_FLAG { get { return "KEY_SAKASHO_CHANGE_DEVICE_STARTED_FLAG"; } }

        // 同期に失敗したJSON.

        private static string KEY_UNCOMPLETE_PURCHASE_SYNC_JSON
        {
            get
            {
                // Keyed by the session's user id, so session user 42 gives
                // "42_KEY_UNCOMPLETE_PURCHASE_SYNC_JSON" and a pending purchase record stays with
                // the user whose session wrote it.
                return string.Format("{0}_KEY_UNCOMPLETE_PURCHASE_SYNC_JSON", UserManager.Instance.Session.UserId);
            }
        }

        //イベントデッキ規定の告知実行済みフラグ.
        private static string KEY_EVENT_DECK_RULE_ALERT { get { return "KEY_EVENT_DECK_RULE_ALERT"; } }

        // 最後に使用したトライアルデッキID
        private static string KEY_LAST_USE_TRIAL_DECK_ID { get { return "KEY_LAST_USE_TRIAL_DECK_ID"; } }

        // 最後に使用したデッキタイプ
        private static string KEY_LAST_USE_DECK_TYPE { get { return "KEY_LAST_USE_DECK_TYPE"; } }

        // 最後にミッション表示したタイプ
        private static string KEY_LAST_DISPLAY_MISSION_TYPE { get { return "KEY_LAST_DISPLAY_MISSION_TYPE"; } }

        // 最後に強制ミッション表示した時間　強制ミッションのときのみ更新する
        public static string KEY_LAST_FORCE_DISPLAY_MISSION_TIME { get { return "KEY_FORCE_DISPLAY_MISSION_TIME"; } }

        // カードショップ　カードのソートキー
        public static string KEY_SHOP_CARD_CARD_SORT
        {
            // The format puts a space before the name, so user 42 gives "42
            // KEY_SHOP_CARD_CARD_SORT"; the stock sort, favourite card and card master keys below
            // follow the same per-user pattern.
            get { return string.Format("{0} KEY_SHOP_CARD_CARD_SORT", UserManager.Instance.User.UserId); }
        }

        //ストック画面 デッキのソートキー.
        public static string KEY_STOCK_DECK_SORT
        {
            get { return string.Format("{0} KEY_STOCK_DECK_SORT", UserManager.Instance.User.UserId); }
        }

        // 選択されているカードUQID
        public static string KEY_FAVORITE_CARD_UQID
        {
            get { return string.Format("{0} KEY_FAVORITE_CARD_UQID", UserManager.Instance.User.UserId); }
        }

        public static string KEY_MASTER_CARD_LAST_MODIFIED
        {
            get { return string.Format("{0} KEY_MASTER_CARD_LAST_MODIFIED", UserManager.Instance.User.UserId); }
        }

        // 次回起動時にキャッシュを削除するか
        public static string KEY_CLEAR_CACHE_ON_NEXT_LAUNCH
        {
            // This key has no user id in it, so the flag applies to the device whoever is logged
            // in.
            get { return "KEY_CLEAR_CACHE_ON_NEXT_LAUNCH"; }
        }

        public static string DebugUserId
        {
            get
            {
                return PlayerPrefs.GetString(KEY_DEBUG_USER_ID, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(KEY_DEBUG_USER_ID, value);
                // Written to disk at once rather than waiting for a later Save.
                PlayerPrefs.Save();
            }
        }

        public static ulong UserId
        {
            get
            {
                ulong userId = 0;
                // A missing key reads as an empty string, which fails to parse, so the getter
                // returns 0; any stored text that is not a number also yields 0.
                string userIdStr = PlayerPrefs.GetString(KEY_USER_ID);
                if (!ulong.TryParse(userIdStr, out userId))
                {
                    userId = 0;
                }

                return userId;
            }

            set
            {
                // ToString on a ulong never returns null, so this branch always writes and saves.
                string userIdStr = value.ToString();
                if (userIdStr != null)
                {
                    PlayerPrefs.SetString(KEY_USER_ID, userIdStr);
                    Save();
                }
            }
        }

        public static double LoginBonusNextCheckTime
        {
            get
            {
                // The key is worked out on every access, so after a user change this reads that
                // user's slot.
                return PlayerPrefsUtils.GetDouble(KEY_LOGIN_BONUS_NEXT_CHECK_TIME);
            }

            set
            {
                PlayerPrefsUtils.SetDouble(KEY_LOGIN_BONUS_NEXT_CHECK_TIME, value);             
            }
        }

        public static double NewsCheckedTime
        {
            get
            {
                return PlayerPrefsUtils.GetDouble(KEY_NEWS_CHECKED_TIME);
            }

            set
            {
                PlayerPrefsUtils.SetDouble(KEY_NEWS_CHECKED_TIME, value);
            }
        }

        public static double ReversiChCheckedTime
        {
            get
            {
                return PlayerPrefsUtils.GetDouble(KEY_REVERSI_CH_CHECKED_TIME);

            }

            set
            {
                PlayerPrefsUtils.SetDouble(KEY_REVERSI_CH_CHECKED_TIME, value);
            }
        }

        public static string InputPvPOpponentUserUqId
        {
            get
            {
                return PlayerPrefs.GetString(KEY_INPUT_PVP_OPPENENT_USER_UQID, string.Empty);
            }

            set
            {
                PlayerPrefs.SetString(KEY_INPUT_PVP_OPPENENT_USER_UQID, value);
                Save();
            }
        }

        /// <summary>
        /// 最後に使用したデッキNoを取得
        /// </summary>
        /// <param name="suffixKey">キーに付与する文字列</param>
        /// <returns>デッキNo</returns>
        public static int GetLastUseDeckNo(string suffixKey)
        {
            // A null suffix is treated as empty so the bare key is used; suffix "2" gives
            // "_LAST_DECK_NO_2".
            if (suffixKey == null)
            {
                suffixKey = string.Empty;
            }

            string key = KEY_LAST_USE_DECK_NO + suffixKey;
            // Deck number 1 is returned when nothing is stored for that suffix.
            return PlayerPrefs.GetInt(key, 1);
        }

        /// <summary>
        /// 最後に使用したデッキNoを記録する
        /// </summary>
        /// <param name="suffixKey">キーに付与する文字列</param>
        /// <param name="deckNo">デッキNo</param>
        public static void SaveLastUseDeckNo(string suffixKey, int deckNo)
        {
            if (suffixKey == null)
            {
                suffixKey = string.Empty;
            }

            string key = KEY_LAST_USE_DECK_NO + suffixKey;
            // There is no Save here, so the value waits for another setter or Save to flush it.
            PlayerPrefs.SetInt(key, deckNo);
        }

        // Card master.
        public static double CardMasterLastModified
        {
            get
            {
                // This property and GetCardMasterLastModified read the same key; the property's
                // setter saves at once, SetCardMasterLastModified does not.
                return PlayerPrefsUtils.GetDouble(KEY_MASTER_CARD_LAST_MODIFIED);
            }

            set
            {
                PlayerPrefsUtils.SetDouble(KEY_MASTER_CARD_LAST_MODIFIED, value);
                Save();
            }
        }

        // 引継ぎ用アクティベートトークン.
        public static string ChangeDeviceActivateToken
        {
            get
            {
                // Returns null when no token has been stored.
                return PlayerPrefs.GetString(KEY_CHANGE_DEVICE_ACTIVATE_TOKEN, null);
            }

            set
            {
                PlayerPrefs.SetString(KEY_CHANGE_DEVICE_ACTIVATE_TOKEN, value);
                Save();
            }
        }

        // 引継ぎ用アクティベートトークン存在確認.
        public static bool ExistChangeDeviceActivateToken
        {
            get
            {
                // An empty stored token counts as absent, the same as a missing key.
                return !string.IsNullOrEmpty(ChangeDeviceActivateToken);
            }
        }

        // 引継ぎ用アクティベートトークン削除.
        public static void DeleteChangeDeviceActivateToken()
        {
            PlayerPrefs.DeleteKey(KEY_CHANGE_DEVICE_ACTIVATE_TOKEN);
            Save();
        }

        // [SET] 引継ぎ開始のためリダイレクト済み.
        public static void SaveSakashoChangeDeviceStartedFlag()
        {
            // Only the presence of a non-empty value matters to
            // ExistSakashoChangeDeviceStartedFlag; the text "true" is never compared.
            PlayerPrefs.SetString(KEY_SAKASHO_CHANGE_DEVICE_STARTED_FLAG, "true");
            Save();
        }

        // [DEL] 引継ぎ開始のためリダイレクト済み.
        public static void DeleteSakashoChangeDeviceStartedFlag()
        {
            PlayerPrefs.DeleteKey(KEY_SAKASHO_CHANGE_DEVICE_STARTED_FLAG);
            Save();
        }

        // [GET] 引継ぎ開始のためリダイレクト済み存在チェック.
        public static bool ExistSakashoChangeDeviceStartedFlag
        {
            get
            {
                string sakashoChangeDeviceStartedFlag = PlayerPrefs.GetString(KEY_SAKASHO_CHANGE_DEVICE_STARTED_FLAG, null);

                return !string.IsNullOrEmpty(sakashoChangeDeviceStartedFlag);
            }
        }

        // 初回起動時の課金報酬取得失敗.
        public static JSONNode UncompletePurchaseSyncJSON
        {
            get
            {
                try
                {
                    // The null default lets a missing entry be told apart from stored text.
                    string rawJson = PlayerPrefs.GetString(KEY_UNCOMPLETE_PURCHASE_SYNC_JSON, null);
                    if (rawJson != null)
                    {
                        return JSONNode.Parse(rawJson);
                    }
                }
                catch (Exception)
                {
                    // Text that fails to parse is deleted so the next read does not fail the same
                    // way, and the caller gets null as if nothing were stored.
                    DeleteUncompletePurchaseSyncJSON();
                    return null;
                }

                return null;
            }

            set
            {
                // Null is ignored rather than clearing the entry; DeleteUncompletePurchaseSyncJSON
                // removes the record.
                if (value == null)
                {
                    return;
                }

                // Stored as JSON text through ToString, which the getter parses back.
                PlayerPrefs.SetString(KEY_UNCOMPLETE_PURCHASE_SYNC_JSON, value.ToString());
                Save();
            }
        }

        public static void DeleteUncompletePurchaseSyncJSON()
        {
            PlayerPrefs.DeleteKey(KEY_UNCOMPLETE_PURCHASE_SYNC_JSON);
            Save();
        }

        /// <summary>
        /// イベントデッキ規定の告知実行済みフラグ.
        /// </summary>
        /// <param name="battleId">バトルID</param>
        public static void SaveEventDeckRuleAlert(string battleId)
        {
            // Only one battle id is kept. Saving a new one overwrites it, so
            // ExistEventDeckRuleAlert turns false for the earlier battle.
            PlayerPrefs.SetString(KEY_EVENT_DECK_RULE_ALERT, battleId);
        }

        public static bool ExistEventDeckRuleAlert(string battleId)
        {
            string key = PlayerPrefs.GetString(KEY_EVENT_DECK_RULE_ALERT, string.Empty);
            // With nothing stored, the stored value is the empty string, so only an empty battleId
            // matches.
            return key == battleId;
        }

        /// <summary>
        /// 最後に使用したトライアンルデッキIDの取得
        /// </summary>
        /// <returns>デッキID</returns>
        public static string GetLastUseTrialDeckId()
        {
            return PlayerPrefs.GetString(KEY_LAST_USE_TRIAL_DECK_ID, null);
        }

        /// <summary>
        /// 最後に使用したトライアンルデッキIDの保存
        /// </summary>
        /// <param name="trialDeckId">デッキID</param>
        public static void SaveLastUseTrialDeckId(string trialDeckId)
        {
            PlayerPrefs.SetString(KEY_LAST_USE_TRIAL_DECK_ID, trialDeckId);
        }

        /// <summary>
        /// 最後に使用したデッキタイプの取得
        /// </summary>
        /// <returns>デッキタイプ</returns>
        public static DeckType GetLastUseDeckType()
        {
            // With nothing stored, this returns the DeckType whose value is 0; a stored int is
            // cast without a range check.
            return (DeckType)PlayerPrefs.GetInt(KEY_LAST_USE_DECK_TYPE, 0);
        }

        /// <summary>
        /// 最後に使用したデッキタイプの保存
        /// </summary>
        /// <param name="deckType">デッキタイプ</param>
        public static void SaveLastUseDeckType(DeckType deckType)
        {
            PlayerPrefs.SetInt(KEY_LAST_USE_DECK_TYPE, (int)deckType);
        }

        // 最後に表示したミッションタイプの取得
        public static int GetLastDisplayMissionType()
        {
            // Returns the raw int rather than a MissionType, and 0 when unset.
            var t = PlayerPrefs.GetInt(KEY_LAST_DISPLAY_MISSION_TYPE, 0);
            return t;
        }

        // 最後に表示したミッションタイプの保存
        public static void SaveLastDisplayMissionType(MissionType type)
        {
            PlayerPrefs.SetInt(KEY_LAST_DISPLAY_MISSION_TYPE, (int)type);
        }

        // 最後に強制表示した時間の取得
        public static double GetLastForceDisplayMissionTime()
        {
            return PlayerPrefsUtils.GetDouble(KEY_LAST_FORCE_DISPLAY_MISSION_TIME);
        }

        // 最後に強制表示した時間の保存
        public static void SaveLastForceDisplayMissionTime(double time)
        {
            PlayerPrefsUtils.SetDouble(KEY_LAST_FORCE_DISPLAY_MISSION_TIME, time);
        }

        /// <summary>
        /// カードショップ　ユーザーが選択したカードソートを取得
        /// </summary>
        /// <returns></returns>
        public static CardSort GetShopCardCardSort(List<CardSort> validCardSortList)
        {
            // A stored sort that is not in the valid list, or none stored, falls back to the
            // list's first entry. The list must hold at least one entry or the indexer throws.
            var cardSort = (CardSort)PlayerPrefs.GetInt(KEY_SHOP_CARD_CARD_SORT, 0);

            if (validCardSortList.Contains(cardSort))
            {
                return cardSort;
            }

            // 見つからなかったら、先頭のソートを適用.
            return validCardSortList[0];
        }

        /// <summary>
        /// カードショップ　ユーザーが選択したカードソートを保存
        /// </summary>
        /// <param name="cardSort">ソート種</param>
        public static void SaveShopCardCardSort(CardSort cardSort)
        {
            PlayerPrefs.SetInt(KEY_SHOP_CARD_CARD_SORT, (int)cardSort);
        }

        /// <summary>
        /// ストック画面 ユーザーが選択したデッキソートを取得
        /// </summary>
        /// <returns></returns>
        public static StockDeckSort GetStockDeckSort()
        {
            // Returns sort value 0 when nothing is stored for this user.
            return (StockDeckSort)PlayerPrefs.GetInt(KEY_STOCK_DECK_SORT, 0);
        }

        /// <summary>
        /// ストック画面 ユーザーが選択したデッキソートを保存
        /// </summary>
        /// <param name="sortType">ソート種</param>
        public static void SaveStockDeckSort(StockDeckSort sortType)
        {
            PlayerPrefs.SetInt(KEY_STOCK_DECK_SORT, (int)sortType);
        }

        /// <summary>
        /// 選択しているカードUQIDを取得
        /// </summary>
        /// <returns>カードUQID</returns>
        public static string GetFavoriteCardUqId()
        {
            // Returns an empty string when no favourite is stored for this user.
            return PlayerPrefs.GetString(KEY_FAVORITE_CARD_UQID, string.Empty);
        }

        /// <summary>
        /// 選択しているカードUQIDを保存
        /// </summary>
        /// <param name="uqid">カードUQID</param>
        public static void SaveFavoriteCardUqId(string uqid)
        {
            PlayerPrefs.SetString(KEY_FAVORITE_CARD_UQID, uqid);
        }

        /// <summary>
        /// 最終更新日時を取得
        /// </summary>
        /// <returns>更新日時</returns>
        public static double GetCardMasterLastModified()
        {
            return PlayerPrefsUtils.GetDouble(KEY_MASTER_CARD_LAST_MODIFIED);
        }

        /// <summary>
        /// 最終更新日時を保存
        /// </summary>
        /// <param name="lastmodified">更新日時</param>
        public static void SetCardMasterLastModified(double lastmodified)
        {
            PlayerPrefsUtils.SetDouble(KEY_MASTER_CARD_LAST_MODIFIED, lastmodified);
        }

        /// <summary>
        /// 次回起動時キャッシュ削除フラグを取得
        /// </summary>
        /// <returns>次回起動時キャッシュ削除フラグ</returns>
        public static bool GetClearCacheOnNextLaunch()
        {
            // int型は0or1で保存してある.
            return PlayerPrefs.GetInt(KEY_CLEAR_CACHE_ON_NEXT_LAUNCH, 0) == 1;
        }

        /// <summary>
        /// 次回起動時キャッシュ削除フラグを保存する
        /// </summary>
        /// <param name="clearCacheOnNextLaunch">キャッシュを削除するか</param>
        public static void SaveClearCacheOnNextLaunch(bool clearCacheOnNextLaunch)
        {
            // Stored as 1 or 0; GetClearCacheOnNextLaunch treats only 1 as true, so any other
            // stored int reads as false.
            PlayerPrefs.SetInt(KEY_CLEAR_CACHE_ON_NEXT_LAUNCH, clearCacheOnNextLaunch ? 1 : 0);
        }

        /// <summary>
        /// セーブ
        /// </summary>
        public static void Save()
        {
            PlayerPrefs.Save();
        }

        /// <summary>
        /// ログイン失敗したときにチェックすると困る情報を削除する
        /// </summary>
        public static void DeleteUnimpotantPrefs()
        {
            // Both time keys are removed. The login bonus key is resolved for the current user, or
            // for the last stored id when none is loaded.
            DeleteKey(KEY_NEWS_CHECKED_TIME);
            DeleteKey(KEY_LOGIN_BONUS_NEXT_CHECK_TIME);
            // The mission type is reset to DAILY rather than deleted.
            SaveLastDisplayMissionType(MissionType.DAILY);

            Save();
        }

        public static void DeleteAll()
        {
            // Wipes every PlayerPrefs key of the app, including ones written outside this class
            // such as the Google Play sign-in flags, as well as the stored UserId.
            PlayerPrefs.DeleteAll();
            Save();
        }

        static void DeleteKey(string key)
        {
            // Only deletes when the key exists; a missing key leaves storage unchanged.
            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }
        }
    }
}
