/*
 * Groups the string keys for audio clips into static classes (BGM, Jingle, Voice and NA) and
 * declares enums that describe how audio is stored, loaded and channelled, which bank it sits in,
 * what kind of sound it is, and how assets are loaded. The keys are compile-time constants, so
 * each use site embeds the literal string when it is built. Changing a value therefore takes
 * effect only in code that is rebuilt after the change.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets
{
    public static class BGM
    {
        public const string MENU = "mus001";
        public const string BATTLE_HEAVEN_1 = "mus002";
        public const string BATTLE_HEAVEN_2 = "mus003";
        public const string BATTLE_HEAVEN_BOSS = "mus004";
        public const string BATTLE_HELL_1 = "mus005";
        public const string BATTLE_HELL_2 = "mus006";
        public const string BATTLE_HELL_BOSS = "mus007";
        public const string EVENT_BOSS = "mus008";
        public const string EVENT_BOSS_TITAN = "mus009";
        public const string EVENT = "mus010";
        public const string OPENING = "mus011";
        public const string MAIN_THEME = "mus012";
        public const string GACHA = "mus013";
        public const string MAIN = "mus014";
        /// <summary>
        /// This is the only BGM key with the jingle prefix, and jingle002 appears only here, not in
        /// the Jingle class.
        /// </summary>
        public const string STAGE_CLEAR = "jingle002";
        public const string BATTLE_CLASSMATCH = "mus015";
        public const string BATTLE_HARDPVP = "mus016";
        public const string BATTLE_CUP = "mus017";
        public const string BATTLE_CUP_LAST_DAY = "mus018";
        public const string BATTLE_FRIEND_MATCH = "mus020";
        public const string BATTLE_S_EVENT_LAST_BOSS = "mus021";
    }

    /// <summary>
    /// Holds four keys whose values are the lowercase forms of their names.
    /// </summary>
    public static class NA
    {
        public const string NA1 = "na1";
        public const string NA2 = "na2";
        public const string NA3 = "na3";
        public const string NA4 = "na4";
    }

    public static class Jingle
    {
        public const string BATTLE_WIN = "jingle001"; //戦闘勝利
        public const string GAMEOVER = "jingle003"; //ゲームオーバー
        public const string RANKUP = "jingle004"; //ランクアップ
        public const string OPENING_END = "jingle005"; //タイトル終了
        public const string EVO_SUCCESS = "jingle006"; //進化成功
        public const string TITLECALL = "jingle007"; //タイトルコール
    }

    /// <summary>
    /// カットインボイス一覧
    /// </summary>
    public static class Voice
    {
        public const string DETAIL = "detail"; //詳細ボイス
        public const string ON_DECK = "onDeck"; //デッキセット
        public const string LAST_SHOOT = "lastShoot"; //ラストショット
        public const string SKILL = "skill"; //スキル
        public const string COMBO = "combo"; //コンボ
        /// <summary>
        /// The constant's name and its value differ: code refers to FLIPPED, but any lookup by
        /// asset key must use the string "damage".
        /// </summary>
        public const string FLIPPED = "damage"; //やられボイス
        public const string UNDER_50_AS_ENEMY = "under50AsEnemy"; //勝利寸前
        public const string UNDER_25_AS_ENEMY = "under25AsEnemy"; //勝利確定
        public const string LOST_AS_ENEMY = "lostAsEnemy"; //負け時ボイス
        public const string WON_AS_ENEMY = "wonAsEnemy"; //勝利時ボイス
    }

    public enum AudioResourceFormat
    {
        WAVE,
        OGG,
    }

    public enum AudioResourceLoadType
    {
        BUFFER,
        STREAM,
    }

    public enum AudioChannelType
    {
        MONO,
        STEREO,
    }

    /// <summary>
    /// Members take implicit consecutive values from NONE = 0, so default(AudioBankType) is NONE,
    /// and inserting a member renumbers every later one. TITLE_CALL_1 through TITLE_CALL_30 are
    /// thirty consecutive members, so TITLE_CALL_1 + 4 is TITLE_CALL_5. Arithmetic from
    /// TITLE_CALL_1 reaches the nth call only while that block stays in order with nothing inserted
    /// inside it.
    /// </summary>
    public enum AudioBankType
    {
        NONE,

        GLOBAL,
        EMBED_GLOBAL,

        BGM,
        EMBED_BGM,

        EMBED_OPENING,

        //動的切替
        MAIN_POWERUP,
        MAIN_EVOLUTION,
        MAIN_GACHA,
        BATTLE_BEGIN,
        BATTLE_MAIN,
        BATTLE_END,
        EMBED_DIAGNOSIS,

        EMBED_BATTLE_MAIN,
        EMBED_BATTLE_END,

        MAIN_BATTLE,
        TITLE_CALL,
        EMBED_LOGIN,

        //タイトルコール
        TITLE_CALL_1,
        TITLE_CALL_2,
        TITLE_CALL_3,
        TITLE_CALL_4,
        TITLE_CALL_5,
        TITLE_CALL_6,
        TITLE_CALL_7,
        TITLE_CALL_8,
        TITLE_CALL_9,
        TITLE_CALL_10,
        TITLE_CALL_11,
        TITLE_CALL_12,
        TITLE_CALL_13,
        TITLE_CALL_14,
        TITLE_CALL_15,
        TITLE_CALL_16,
        TITLE_CALL_17,
        TITLE_CALL_18,
        TITLE_CALL_19,
        TITLE_CALL_20,
        TITLE_CALL_21,
        TITLE_CALL_22,
        TITLE_CALL_23,
        TITLE_CALL_24,
        TITLE_CALL_25,
        TITLE_CALL_26,
        TITLE_CALL_27,
        TITLE_CALL_28,
        TITLE_CALL_29,
        TITLE_CALL_30,
    }

    public enum AudioDynamicBankType
    {
        NONE,
        MAIN,
        BATTLE,
        SPECIAL
    }

    public enum AudioType
    {
        BGM,
        JINGLE,
        SE,
        VOICE,
    }

    public enum LoadAssetType
    {
        Asset,
        AllAssets,
        AssetWithSubAssets,
    }
}
