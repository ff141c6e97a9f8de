/*
 * Table of sound effect event name strings, grouped by the sheet or screen named in each heading.
 * Two helpers choose names from private lookup arrays by clamping a count into range, so any
 * integer yields a valid entry. Because these are const strings, their values are copied into
 * calling code when it compiles. Changing a value means editing it here and rebuilding the
 * callers.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets
{
    /// <summary>
    /// SE の定数クラス
    /// </summary>
    public static class SE
    {
        // システムで使用するSE.admx
        public const string TAP_SUBMIT = "sfx_sys001";
        /// <summary>
        /// No two constants in this class share a value, so each field requests a distinct event.
        /// Keep that true when adding entries.
        /// </summary>
        public const string TAP_SELECT = "sfx_sys002";
        public const string TAP_UNSELECTABLE = "sfx_sys003";
        public const string TAP_CANCEL = "sfx_sys004";
        public const string DIALOG = "sfx_sys005";
        public const string PAGING = "sfx_sys006";
        public const string EXP = "sfx_sys007";
        public const string PURCHASE = "sfx_sys008";
        public const string SOLD = "sfx_sys009";
        public const string REQUIRED = "sfx_sys010";

        // ガチャで使用するSE
        public const string GACHA_INSERT_5 = "sfx_sys011";
        /// <summary>
        /// The gacha values skip numbers between entries. Only the listed strings exist here.
        /// </summary>
        public const string GACHA_ENV_NOISE = "sfx_sys013";
        public const string GACHA_ENV_LEVER = "sfx_sys014";
        public const string GACHA_ENV_PULSE = "sfx_sys017";
        public const string GACHA_ENV_STEAM = "sfx_sys018";
        public const string GACHA_ENV_BELT = "sfx_sys021";
        public const string GACHA_ENV_COUNTER = "sfx_sys022";
        // 強化で使用するSE
        public const string UPGRADE_SUCCESS = "sfx_sys029";
        /// <summary>
        /// The four upgrade results differ only in their sfx_sys number, 029 to 032.
        /// </summary>
        public const string UPGRADE_SUCCESS_BETTER = "sfx_sys030";
        public const string UPGRADE_SUCCESS_GREAT = "sfx_sys031";
        public const string UPGRADE_SUCCESS_EXCELLENT = "sfx_sys032";
        // 進化で使用するSE
        public const string EVO_IN_ITEMS = "sfx_sys033";
        public const string EVO_OUT_ITEMS = "sfx_sys034";
        public const string CHARA_GET = "sfx_sys035";

        // 強化2で使用するSE
        public const string POWERUP_BASE_CARD = "sfx_sys037";
        /// <summary>
        /// Power-up values run sfx_sys037 to sfx_sys041 in declaration order.
        /// </summary>
        public const string POWERUP_MATERIAL_CARDS = "sfx_sys038";
        public const string POWERUP_LIGHT = "sfx_sys039";
        public const string POWERUP_LEVEL_UP_PROGRESS = "sfx_sys040";
        public const string POWERUP_SKILL_UP_TITLE = "sfx_sys041";

        // ガチャでのキャラ色変化に使用するSE
        public const string GACHA_COLOR_TRANS_NONE = "sfx_sys042";
        /// <summary>
        /// These entries continue the sfx_sys numbering from 042 to 049.
        /// </summary>
        public const string GACHA_COLOR_COPER_SILVER = "sfx_sys043";
        public const string GACHA_COLOR_SILVER_GOLD = "sfx_sys044";
        public const string GACHA_COLOR_SILVER_GOLD2 = "sfx_sys045";
        public const string GACHA_WHITE_OUT = "sfx_sys046";
        public const string GACHA_TURN_ON = "sfx_sys047";
        public const string CHAT = "sfx_sys048";
        public const string PvP = "sfx_sys049";

        /// <summary>
        /// DIAGNOSIS uses an sfx_me value, like TITLE and LOSE further down, rather than an sfx_sys
        /// one.
        /// </summary>
        public const string DIAGNOSIS = "sfx_me004";

        public const string COMMON_1 = "sfx_sys060_s";

        //操作共通SE.xlsx
        public const string TOPBANNER_OPEN = "sfx_sys057_s";
        /// <summary>
        /// The top banner values run 057 to 059 with the _s suffix.
        /// </summary>
        public const string TOPBANNER_CLOSE = "sfx_sys058_s";
        public const string TOPBANNER_EYES = "sfx_sys059_s";

        // 王道お探し
         public const string COLOSSEUM_WIN = "sfx_sys061_s";
        /// <summary>
        /// COLOSSEUM and LILIA values continue the _s series from 061 to 069.
        /// </summary>
        public const string COLOSSEUM_GOT1 = "sfx_sys062_s";
        public const string COLOSSEUM_GOT2 = "sfx_sys063_s";
        public const string COLOSSEUM_ALREADYGOTTEN = "sfx_sys064_s";
        public const string COLOSSEUM_BORDER = "sfx_sys065_s";
        public const string LILIA_WELCOME_PLATE = "sfx_sys066_s";
        public const string LILIA_REWARD_ALERT = "sfx_sys067_s";
        public const string LILIA_MISSION_HIGHLIGHT = "sfx_sys068_s";
        public const string LILIA_MISSION_ALL_CLEAR = "sfx_sys069_s";
        /// <summary>
        /// Shares the sfx_sys066 stem with LILIA_WELCOME_PLATE but is a separate value ending in
        /// _2.
        /// </summary>
        public const string LILIA_MISSION_PLATE = "sfx_sys066_2";

        //ガチ王道タッチ
        public const string GACHA_BINGO_CURSOR = "sfx_sys070";
        /// <summary>
        /// GACHA_BINGO_CURSOR has no _s suffix, unlike the other bingo entries.
        /// </summary>
        public const string GACHA_BINGO_GET = "sfx_sys071_s";
        public const string GACHA_BINGO_REACH = "sfx_sys072_s";
        public const string GACHA_BINGO_BINGO = "sfx_sys073_s";
        public const string GACHA_BINGO_CHECKED = "sfx_sys074_s";

        //ミッション通知演出用
        public const string MISSION_ALERT = "sfx_sys075_s";

        //NeT+召喚用
        public const string TOP_SUMMON = "sfx_sys076_s";   
      
        // バトルシーン操作SE.xlsx
        public const string PIECE_ENTRY = "sfx_btl001";
        /// <summary>
        /// Battle operation values run sfx_btl001 to sfx_btl005.
        /// </summary>
        public const string PIECE_SELECT = "sfx_btl002";
        public const string PIECE_PLACE = "sfx_btl003";
        public const string PIECE_FLIP = "sfx_btl004";
        public const string CHARA_SUBSTANCE = "sfx_btl005";

        // バトルシーン共通演出SE
        public const string CHARA_SHOOT_L = "sfx_btl006_l";
        /// <summary>
        /// The three shoot variants share the sfx_btl006 stem and differ only by their _l, _m or _s
        /// suffix.
        /// </summary>
        public const string CHARA_SHOOT_M = "sfx_btl006_m";
        public const string CHARA_SHOOT_S = "sfx_btl006_s";
        public const string HP_SMALL = "sfx_btl007";
        public const string HP_MIDDLE = "sfx_btl008";
        public const string HP_LARGE = "sfx_btl009";
        public const string SKILL = "sfx_btl011";
        public const string HEAL = "sfx_btl012";
        public const string SKILL_PROTECTION = "sfx_btl013";
        public const string INCREASE = "sfx_btl014";
        public const string PIECE_ENTRY_STARTUP = "sfx_btl016";
        public const string CHARA_SUBSTANCE2 = "sfx_btl017";
        public const string POISON = "sfx_btl018";
        public const string BREAK = "sfx_btl019";
        public const string HP_COUNTER = "sfx_btl021";
        public const string SET_TRAP = "sfx_btl022";
        public const string FIRE_TRAP = "sfx_btl023";
        public const string AURA = "sfx_btl024";
        public const string AVOID = "sfx_btl025";
        public const string LOCK = "sfx_btl026";
        public const string RESIST_HP1 = "sfx_btl027";
        public const string EXPAND_HP = "sfx_btl028";
        public const string DRAIN = "sfx_btl029";
        public const string CELL_POSITIVE = "sfx_btl031";
        public const string CELL_NEGATIVE = "sfx_btl032";
        public const string FIRST_CLEAR_REWARD = "sfx_btl034";
        public const string DISAPPEAR_PIECE = "sfx_btl035";
        public const string DECREASE = "sfx_btl036";
        public const string YOUR_TURN = "sfx_btl049";
        /// <summary>
        /// Maps a combo count to one of the four SKILL_COMBO names. Counts below 1 get the first
        /// name and counts above 4 get the last.
        /// </summary>
        public static string GetComboSE(int count)
        {
            // For example, 0 clamps to 1 and returns "sfx_btl010_01", and 6 clamps to 4 and
            // returns "sfx_btl010_04". The upper bound must equal SKILL_COMBO's length, or count -
            // 1 goes out of range.
            count = Mathf.Clamp(count, 1, 4);
            return SKILL_COMBO[count - 1];
        }

        /// <summary>
        /// Same clamp-then-index scheme as GetComboSE, over the ten COUNT_PIECE names.
        /// </summary>
        public static string GetPieceCountSE(int count)
        {
            // For example, 3 returns "sfx_btl030_03", 15 clamps to 10 and returns "sfx_btl030_10",
            // and -2 clamps to 1.
            count = Mathf.Clamp(count, 1, 10);
            return COUNT_PIECE[count - 1];
        }
        /// <summary> バトルシーンBGM.admx</summary>
        public const string TITLE = "sfx_me001";
        /// <summary>
        /// These values share the sfx_me prefix with DIAGNOSIS above.
        /// </summary>
        public const string LOSE = "sfx_me002";
        public const string BOSS_WARNING = "sfx_me003";
        public const string EXTRA_BATTLE = "sfx_me005_s";


        /// <summary> 初回バトル </summary>
        public const string FIRST_BATTLE_VOICE1 = "sfx_btl1000";
        public const string FIRST_BATTLE_VOICE2 = "sfx_btl1001";
        /// <summary>
        /// These two values do not begin with sfx_, unlike the other entries in the class.
        /// </summary>
        public const string FIRST_BATTLE_ON_DECK = "g809b_onDeck2";
        public const string FIRST_BATTLE_LAST_SHOOT = "g809b_onBoard";

        //演出用SE.xlsx
        public const string CLASSMATCH_GOTSTAR = "sfx_sys051_s";
        /// <summary>
        /// Class match values run sfx_sys051 to sfx_sys056, and some of them carry the _s suffix.
        /// </summary>
        public const string CLASSMATCH_COUNTUP = "sfx_sys052";
        public const string CLASSMATCH_CLASSUP = "sfx_sys053_s";
        public const string CLASSMATCH_GOTPROOF = "sfx_sys054_s";
        public const string CLASSMATCH_LOSTSTAR = "sfx_sys055";
        public const string CLASSMATCH_CLASSDOWN = "sfx_sys056_s";

        //バトルシーン演出用.xlsx
        public const string SKILL_CC = "sfx_btl037";
        /// <summary>
        /// Battle effect values continue from sfx_btl037 to sfx_btl053, except that CURSE is
        /// sfx_btl050 and YOUR_TURN above holds sfx_btl049.
        /// </summary>
        public const string SKILL_DISENABLE = "sfx_btl038";
        public const string UNDEAD_EXCHANGE = "sfx_btl039";
        public const string PENETRATE = "sfx_btl040";
        public const string SUMMON = "sfx_btl041";
        public const string SACRIFICE = "sfx_btl042";
        public const string CLOCKBOMB_FIRE = "sfx_btl043";
        public const string CLOCKBOMB_EXEC = "sfx_btl044";
        public const string CONFUSION_EXEC = "sfx_btl045";
        public const string CONFUSION_ROULETTE = "sfx_btl046";
        public const string CHARGE = "sfx_btl047";
        public const string CHARGE_MAX = "sfx_btl048";
        public const string CURSE = "sfx_btl050";
        public const string CURSE_STAY = "sfx_btl051";
        public const string CURSE_MORE = "sfx_btl052";
        public const string HASTE_DELAY = "sfx_btl053";
        // st2_ti_04_01_animal バリエーション差し替え用
        public const string DRAGON_SCALE = "sfx_btl077";

        /// <summary>
        /// Declared after the helpers that read it. The static initializer still runs before
        /// GetComboSE can use it. Index i holds the name for combo count i + 1, and the array must
        /// keep four entries to match the clamp.
        /// </summary>
        private static readonly string[] SKILL_COMBO = {
            "sfx_btl010_01",
            "sfx_btl010_02",
            "sfx_btl010_03",
            "sfx_btl010_04",
        };

        /// <summary>
        /// Ten entries, where index i holds the name for a count of i + 1. The length must match
        /// the 1–10 clamp in GetPieceCountSE.
        /// </summary>
        private static readonly string[] COUNT_PIECE = {
            "sfx_btl030_01",
            "sfx_btl030_02",
            "sfx_btl030_03",
            "sfx_btl030_04",
            "sfx_btl030_05",
            "sfx_btl030_06",
            "sfx_btl030_07",
            "sfx_btl030_08",
            "sfx_btl030_09",
            "sfx_btl030_10",
        };
    }
}
