/*
 * Holds the server settings in one shared object. RegisterStaticData copies each value out of a
 * SimpleJSON node into a typed read-only property and also keeps the node itself. Strings default
 * to empty, numbers to 0, flags to false, single nodes and arrays to null, and string lists to
 * empty lists, so only node- and array-valued properties need a null check. The constructor
 * registers a null node, so every property holds its default until real data arrives. The card
 * type and notification title lookups search the stored nodes on each call rather than copying
 * them.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Common.Models
{
    /// <summary>
    /// The server's static settings (/common/getstaticdata), kept for the whole process.
    /// RegisterStaticData reads each value from the data node under the snake_case form of its
    /// name (for example "asset_bundle_version", "qr_code_size", "card_type_string"), and the
    /// menu banners from "menuTopBanner" and "menu_banner"; a missing key leaves the default
    /// (empty string, 0, false or null).
    /// </summary>
    public class StaticData : AppModel, IStaticData
    {
        private static StaticData mInstance;

        /// <summary>
        /// Created on first read, so a read before the server data is registered sees only
        /// defaults. Registering on this instance later replaces them in place.
        /// </summary>
        public static StaticData Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new StaticData();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// The node last passed to RegisterStaticData, or null. Keys that are not mapped to a
        /// property can still be read from here.
        /// </summary>
        public JSONNode Node { get; private set; }

        // Versions and timestamps
        public string AssetBundleVersion { get; private set; }
        public double AssetLastModified { get; private set; }
        public double CardAssetLastModified { get; private set; }
        public double BoardLastModified { get; private set; }

        // Flags
        public bool EnabledDebugMode { get; private set; }
        public bool IsLogTarget { get; private set; }

        // Cards
        /// <summary>
        /// Card types keyed by symbol, each { "id": number, "text": name }.
        /// </summary>
        public JSONNode CardTypeString { get; private set; }
        public int ReinforceCardType { get; private set; }
        /// <summary>
        /// Null when the key is missing, unlike the id lists, which are never null.
        /// </summary>
        public JSONArray PreloadCardAssets { get; private set; }

        // Matching
        public int QuickBattleMatchingTimeoutSeconds { get; private set; }
        public int ClassMatchingTimeoutSeconds { get; private set; }
        public int ColosseumMatchingTimeoutSeconds { get; private set; }
        public int FriendNearTimeoutSeconds { get; private set; }
        /// <summary>
        /// Always a list, empty when the key is missing.
        /// </summary>
        public List<string> PracticeBattleBoardIds { get; private set; }
        public double PracticeBattleBoardFromTime { get; private set; }
        public double PracticeBattleBoardToTime { get; private set; }
        public double CustomBattleFromTime { get; private set; }
        /// <summary>
        /// Never null: built from the pvp_cutin_2layer array, and holds an empty list when that key
        /// is missing.
        /// </summary>
        public PvPCutin2LayerModel PvPCutin2Layer { get; private set; }
        public JSONArray NPCChat { get; private set; }

        // Gacha and shop
        public List<string> CountdownGachaIds { get; private set; }
        public List<string> MiracleGachaIds { get; private set; }
        public JSONNode GachaVibeRatio { get; private set; }
        public string SaleVCID { get; private set; }

        // Home
        public ImmutableMenuTopBannerListModel MenuTopBannerList { get; private set; }
        public int QRCodeSize { get; private set; }
        public double NewsSpecialShowUnixTime { get; private set; }
        public int NewsRegularShowTimeHours { get; private set; }
        public int NewsRegularShowTimeMinutes { get; private set; }

        // Local notifications
        public JSONNode RemindSetting { get; private set; }
        public JSONNode WeeklyRemindSetting { get; private set; }
        public JSONNode FirstPlayRemindSetting { get; private set; }
        public JSONNode BeginnerLoginBonusRemindSetting { get; private set; }
        public JSONNode GiftExpiredRemindSetting { get; private set; }
        public JSONNode MissionBeginnerRemindSetting { get; private set; }
        public JSONNode MissionRewardRemindSetting { get; private set; }
        public JSONNode ClassMatchSeasonRemindSetting { get; private set; }
        public JSONNode ClassMatchStockMaxRemindSetting { get; private set; }
        public JSONNode PvPPromoRemindSetting { get; private set; }
        public JSONArray OthellotoSeasonRemindSettings { get; private set; }
        public JSONNode PushNotificationTitle { get; private set; }

        // Web pages
        public string HelpURL { get; private set; }
        public string RuleURL { get; private set; }
        public string LawURL { get; private set; }
        public string PurchaseLawURL { get; private set; }
        public string PrivacyPolicyURL { get; private set; }
        public string CopyrightsURL { get; private set; }
        public string ProblemReportURL { get; private set; }
        public string ClassMatchURL { get; private set; }
        public string FriendIncentiveURL { get; private set; }
        public string TrainingMatchIncentiveURL { get; private set; }
        public string TrainingMatchIncentiveBannerURL { get; private set; }
        public string TrainingMatchIncentiveHomeBannerURL { get; private set; }
        public string ChangeDeviceTitleURL { get; private set; }
        public string ChangeDeviceMenuURL { get; private set; }
        public string ChangeDeviceAlertURL { get; private set; }
        public string ChangeDeviceAlertURL_NoBackButton { get; private set; }
        public string CustomBattleDescriptionURL { get; private set; }
        public string CustomBattleShareURL { get; private set; }
        public string ReversiChannelURL { get; private set; }
        public string WebsiteURL { get; private set; }
        public string WikiURL { get; private set; }
        public string TwitterURL { get; private set; }
        public string FacebookURL { get; private set; }
        public string LineURL { get; private set; }
        public string MirrativURL { get; private set; }
        public string ICanPackURL { get; private set; }

        /// <summary>
        /// Public, so a separate instance can be made, but that instance is not the one Instance
        /// returns. The null registration fills every default.
        /// </summary>
        public StaticData()
        {
            RegisterStaticData(null);
        }

        /// <summary>
        /// Every property is reassigned on each call. Registering a node that lacks a key therefore
        /// resets that property to its default rather than keeping the earlier value.
        /// </summary>
        public void RegisterStaticData(JSONNode node)
        {
            Node = node;

            AssetBundleVersion = ParseJSONValue(node, "asset_bundle_version", string.Empty);
            AssetLastModified = ParseJSONValue(node, "asset_last_modified", 0d);
            CardAssetLastModified = ParseJSONValue(node, "card_asset_last_modified", 0d);
            BoardLastModified = ParseJSONValue(node, "board_last_modified", 0d);

            // Both flags stay false unless the node sets them.
            EnabledDebugMode = ParseJSONValue(node, "enabled_debug_mode", false);
            IsLogTarget = ParseJSONValue(node, "is_log_target", false);

            // Kept as a node, which GetCardTypeName and GetCardTypeList search on each call.
            CardTypeString = GetNode(node, "card_type_string");
            ReinforceCardType = ParseJSONValue(node, "reinforce_card_type", 0);
            PreloadCardAssets = GetArray(node, "preload_card_assets");

            // Matching timeouts are read as whole seconds into ints, and are 0 when missing.
            QuickBattleMatchingTimeoutSeconds = ParseJSONValue(node, "quick_battle_matching_timeout_seconds", 0);
            ClassMatchingTimeoutSeconds = ParseJSONValue(node, "class_matching_timeout_seconds", 0);
            ColosseumMatchingTimeoutSeconds = ParseJSONValue(node, "colosseum_matching_timeout_seconds", 0);
            FriendNearTimeoutSeconds = ParseJSONValue(node, "friend_near_timeout_seconds", 0);
            PracticeBattleBoardIds = GetStringList(node, "practice_battle_board_ids");
            // The practice board window is read as two doubles, both 0 when missing.
            PracticeBattleBoardFromTime = ParseJSONValue(node, "practice_battle_board_from_time", 0d);
            PracticeBattleBoardToTime = ParseJSONValue(node, "practice_battle_board_to_time", 0d);
            CustomBattleFromTime = ParseJSONValue(node, "custom_battle_from_time", 0d);
            PvPCutin2Layer = new PvPCutin2LayerModel(GetArray(node, "pvp_cutin_2layer"));
            NPCChat = GetArray(node, "npc_chat");

            CountdownGachaIds = GetStringList(node, "countdown_gacha_ids");
            MiracleGachaIds = GetStringList(node, "miracle_gacha_ids");
            GachaVibeRatio = GetNode(node, "gacha_vibe_ratio");
            SaleVCID = ParseJSONValue(node, "sale_vcid", string.Empty);

            // The banner list reads "menuTopBanner" and "menu_banner" from the static data node itself.
            MenuTopBannerList = node == null ? null : new ImmutableMenuTopBannerListModel(node);
            QRCodeSize = ParseJSONValue(node, "qr_code_size", 0);
            NewsSpecialShowUnixTime = ParseJSONValue(node, "news_special_show_unix_time", 0d);
            // Hours default to -1, not 0, so a missing hour differs from midnight, while a missing
            // minute reads as 0.
            NewsRegularShowTimeHours = ParseJSONValue(node, "news_regular_show_time_hours", -1);
            NewsRegularShowTimeMinutes = ParseJSONValue(node, "news_regular_show_time_minutes", 0);

            RemindSetting = GetNode(node, "remind_setting");
            WeeklyRemindSetting = GetNode(node, "weekly_remind_setting");
            FirstPlayRemindSetting = GetNode(node, "first_play_remind_setting");
            BeginnerLoginBonusRemindSetting = GetNode(node, "beginner_login_bonus_remind_setting");
            GiftExpiredRemindSetting = GetNode(node, "gift_expired_remind_setting");
            MissionBeginnerRemindSetting = GetNode(node, "mission_beginner_remind_setting");
            MissionRewardRemindSetting = GetNode(node, "mission_reward_remind_setting");
            ClassMatchSeasonRemindSetting = GetNode(node, "class_match_season_remind_setting");
            ClassMatchStockMaxRemindSetting = GetNode(node, "class_match_stock_max_remind_setting");
            PvPPromoRemindSetting = GetNode(node, "pvp_promo_remind_setting");
            // An array, unlike the other remind settings, which are single nodes.
            OthellotoSeasonRemindSettings = GetArray(node, "othelloto_season_remind_settings");
            // Looked up by push id in GetPushNotificationTitle.
            PushNotificationTitle = GetNode(node, "push_notification_title");

            // Every page address defaults to an empty string, never null, so string.IsNullOrEmpty
            // is enough to test for one.
            HelpURL = ParseJSONValue(node, "help_url", string.Empty);
            RuleURL = ParseJSONValue(node, "rule_url", string.Empty);
            LawURL = ParseJSONValue(node, "law_url", string.Empty);
            PurchaseLawURL = ParseJSONValue(node, "purchase_law_url", string.Empty);
            PrivacyPolicyURL = ParseJSONValue(node, "privacy_policy_url", string.Empty);
            CopyrightsURL = ParseJSONValue(node, "copyrights_url", string.Empty);
            ProblemReportURL = ParseJSONValue(node, "problem_report_url", string.Empty);
            ClassMatchURL = ParseJSONValue(node, "class_match_url", string.Empty);
            FriendIncentiveURL = ParseJSONValue(node, "friend_incentive_url", string.Empty);
            TrainingMatchIncentiveURL = ParseJSONValue(node, "training_match_incentive_url", string.Empty);
            TrainingMatchIncentiveBannerURL = ParseJSONValue(node, "training_match_incentive_banner_url", string.Empty);
            TrainingMatchIncentiveHomeBannerURL = ParseJSONValue(node, "training_match_incentive_home_banner_url", string.Empty);
            ChangeDeviceTitleURL = ParseJSONValue(node, "change_device_title_url", string.Empty);
            ChangeDeviceMenuURL = ParseJSONValue(node, "change_device_menu_url", string.Empty);
            ChangeDeviceAlertURL = ParseJSONValue(node, "change_device_alert_url", string.Empty);
            ChangeDeviceAlertURL_NoBackButton = ParseJSONValue(node, "change_device_alert_url_no_back_button", string.Empty);
            CustomBattleDescriptionURL = ParseJSONValue(node, "custom_battle_description_url", string.Empty);
            CustomBattleShareURL = ParseJSONValue(node, "custom_battle_share_url", string.Empty);
            ReversiChannelURL = ParseJSONValue(node, "reversi_channel_url", string.Empty);
            WebsiteURL = ParseJSONValue(node, "website_url", string.Empty);
            WikiURL = ParseJSONValue(node, "wiki_url", string.Empty);
            TwitterURL = ParseJSONValue(node, "twitter_url", string.Empty);
            FacebookURL = ParseJSONValue(node, "facebook_url", string.Empty);
            LineURL = ParseJSONValue(node, "line_url", string.Empty);
            MirrativURL = ParseJSONValue(node, "mirrativ_url", string.Empty);
            ICanPackURL = ParseJSONValue(node, "ican_pack_url", string.Empty);
        }

        /// <summary>
        /// Name of a card type: the "text" of the CardTypeString entry whose "id" is cardType.
        /// </summary>
        public string GetCardTypeName(int cardType)
        {
            if (CardTypeString == null)
            {
                return string.Empty;
            }
            // Linear scan over the entries, where the first entry whose "id" equals cardType wins.
            // With { "A": { "id": 1, "text": "x" } }, GetCardTypeName(1) gives "x" and
            // GetCardTypeName(2) gives empty.
            foreach (var key in CardTypeString.Keys)
            {
                if (CardTypeString[key]["id"].AsInt == cardType)
                {
                    return CardTypeString[key]["text"].Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The ids of every card type, in ascending order.
        /// </summary>
        public List<int> GetCardTypeList()
        {
            // Never null; the list is empty when no card types are registered.
            var list = new List<int>();
            if (CardTypeString != null)
            {
                foreach (var key in CardTypeString.Keys)
                {
                    // Every entry adds its id, so an id shared by two entries appears twice.
                    list.Add(CardTypeString[key]["id"].AsInt);
                }
            }
            // Object key order is not id order: ids 3, 1, 2 come back as 1, 2, 3.
            list.Sort();
            return list;
        }

        /// <summary>
        /// Title of a push notification, by its push id; empty when none is set.
        /// </summary>
        public string GetPushNotificationTitle(string pushId)
        {
            // Empty, not null, when the settings are missing, pushId is null or empty, or no entry
            // matches.
            if (PushNotificationTitle == null || string.IsNullOrEmpty(pushId) || PushNotificationTitle[pushId] == null)
            {
                return string.Empty;
            }
            return PushNotificationTitle[pushId].Value;
        }

        /// <summary>
        /// Null instead of a node when ValidateJSONValue rejects the key.
        /// </summary>
        private static JSONNode GetNode(JSONNode node, string key)
        {
            return ValidateJSONValue(node, key) ? node[key] : null;
        }

        /// <summary>
        /// AsArray of the value, or null when ValidateJSONValue rejects the key.
        /// </summary>
        private static JSONArray GetArray(JSONNode node, string key)
        {
            return ValidateJSONValue(node, key) ? node[key].AsArray : null;
        }

        /// <summary>
        /// Builds a fresh list on every call, empty when the array is absent.
        /// </summary>
        private static List<string> GetStringList(JSONNode node, string key)
        {
            var list = new List<string>();
            var array = GetArray(node, key);
            if (array != null)
            {
                foreach (JSONNode item in array)
                {
                    // Each item's Value, so numbers in the array come back as their text.
                    list.Add(item.Value);
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Devices that show the two-layer PvP intro, from [{ "device_model": "..." }, ...].
    /// </summary>
    public class PvPCutin2LayerModel
    {
        /// <summary>
        /// Filled once by the constructor, and empty when the array was null.
        /// </summary>
        public List<SystemInfoModel> SystemInfoModelList { get; private set; }

        public PvPCutin2LayerModel(JSONArray array)
        {
            SystemInfoModelList = new List<SystemInfoModel>();
            if (array == null)
            {
                return;
            }
            foreach (JSONNode item in array)
            {
                // An item without "device_model" still adds an entry, with an empty name.
                SystemInfoModelList.Add(new SystemInfoModel(AppModel.ParseJSONValue(item, "device_model", string.Empty)));
            }
        }
    }

    /// <summary>
    /// Holds one device model name as read from the static data.
    /// </summary>
    public class SystemInfoModel
    {
        public string DeviceModel { get; private set; }

        public SystemInfoModel(string deviceModel)
        {
            DeviceModel = deviceModel;
        }
    }
}
