/*
 * Named number-font styles. Most names are a colour followed by a number, and many end in B or I,
 * matching the bold and italic entries of NumberFontStyle. Others end in a lowercase i or g, or
 * name a class-match symbol or a special use. Every member has an implicit value, so each style's
 * number depends only on its position.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum NumberStyle
    {
        // 作成されていない組み合わせ
        UNKNOWN,

        /// <summary>
        /// UNKNOWN takes 0, so WHITE84 is 1 and each later member counts up by one. Inserting a
        /// member anywhere above the end shifts every value after it.
        /// </summary>
        WHITE84,
        WHITE84B,
        WHITE84I,
        WHITE114,
        GOLD164,
        BLUE27,
        BLUE84,
        BLUE84B,
        BLUE84I,
        YELLOW27,
        YELLOW61,
        YELLOW84,
        YELLOW84B,
        YELLOW84I,
        ORANGE84,
        ORANGE114,
        RED84,
        RED84B,
        RED84B_FOR_MAX,
        RED84I,
        RED126,
        RED164,
        RED_PURPLE84,
        RED_PURPLE84B,
        RED_PURPLE84I,
        PINK84,
        PURPLE84,
        PURPLE84B,
        PURPLE84I,
        GREEN126,
        GREEN84,
        GREEN84B,
        GREEN84I,
        GREEN_PURPLE84B,
        GREEN_PURPLE84I,
        LIGHTBLUE84B,
        LIGHTBLUE84I,
        STRIPE84,
        STRIPE_PB_84,
        GRAY84,
        YELLOW100,
        RED100,
        SILVER164, // シルバーフォント(AA規定値や種族ゲージのパーセント数値で使用)
        BRONZE164, // ブロンズフォント(AA規定値や種族ゲージのパーセント数値で使用)
        CHROMIUM164, // クロミュームフォント(AA規定値や種族ゲージのパーセント数値で使用)
        GOLD100i, // カード強化合成時のゴールドフォント(主にコンバイン倍率表示で使用)
        SILVER100i, // カード強化合成時のシルバーフォント(主にコンバイン倍率表示で使用)
        BRONZE100i, // カード強化合成時のブロンズフォント(主にコンバイン倍率表示で使用)
        CHROMIUM100i, //カード強化合成時のクロミュームフォント(主にコンバイン倍率表示で使用)
        WHITE100i,//白フォント
        CREAM100i,//白フォントの後で使用
        ORANGE100i,//オレンジ
        RAINBOW84B,//虹
        ORANGE100,
        VERY_SOFT_ORANGE100,
        GOLD100,
        PINK100,
        VERY_SOFT_PINK100,
        PURE_PINK100,
        VERY_PARE_CYAN100,
        SKYBLUE100,
        PURPLE100,
        BLACK100,
        BEIGE100,
        EMERALD100,
        SILVER100,
        /// <summary>
        /// YELLOW100, YELLOW100i and YELLOW100g are three separate values despite sharing a base
        /// name; the same holds for the other i and g variants.
        /// </summary>
        YELLOW100i,
        YELLOW100g,
        WHITEPURPLE100,
        GOLD_PLATE_BLACK54,
        GOLD_PLATE_RED54,
        WHITE100,
        WHITE100ibase,
        WHITE164,
        LIGHTGREEN100,
        CREAM100,
        BROWN100,
        SKYBLUE100i,
        BLUE100i,
        BLACK100i,
        CLASS_SIMBOL_SILVER, // クラスマッチ表示用のシンボル
        CLASS_SIMBOL_YELLOW,
        CLASS_SIMBOL_PURPLE,
        CLASS_SIMBOL_RED,
        CLASS_DIAMOND164, // クラスマッチ表示用のシンボルの文字
        CLASS_PLATINUM164,
        CLASS_GOLD164,
        CLASS_SILVER164,
        CLASS_BRONZE164,
        CLASS_TEXT, // クラスマッチ表示用のその他Text
        CLASS_TEXT_DIAMOND164, // クラスマッチ表示用のＴｅｘｔ専用書式
        CLASS_TEXT_PLATINUM164, // クラスマッチ表示用のＴｅｘｔ専用書式
        CLASS_TEXT_GOLD164, // クラスマッチ表示用のＴｅｘｔ専用書式
        CLASS_TEXT_SILVER164, // クラスマッチ表示用のＴｅｘｔ専用書式
        CLASS_TEXT_BRONZE164, // クラスマッチ表示用のＴｅｘｔ専用書式
        CLASS_BATTLE_RECORD100i, // クラスマッチの戦績表示用
        PURPLE164, // リザルト表示用
        WHITE100g,

        HYDRANGEA_BLUE100g, // 青紫フォント
        CLASS_DIAMOND100i, // クラスマッチランキング&クラスアップ用ダイヤモンドフォント
        BATTLE_COIN100, // 対戦ベット用フォント(CustomBattle)
        SUNRISE54, //あかね

        /// <summary>
        /// WHITE_MASK and WHITE_BASE are ordinary members that follow SUNRISE54 in sequence; the
        /// enum ties them to no particular white style.
        /// </summary>
        WHITE_MASK,
        WHITE_BASE,

        MIDDLEGREEN100, // 中緑フォント

        TOWER_GOLD164, //タワー

        CUSTOM_LIGHT_YELLOW100i,    // カスタムバトル用黄色
        // Styles named by the views that have no art of their own yet.
        CYAN,
        DAMAGE,
        ENERGY,
        GOLD75,
        GREEN,
        NUMBER_SHADOW_PINK100,
        /// <summary>
        /// None here is an ordinary member near the end, not the default 0, which is UNKNOWN. Code
        /// that checks for no style has to compare with UNKNOWN.
        /// </summary>
        None,
        PURE_GREEN42,
        PURE_ORANGE100,
        PURE_PINK92,
        PURE_YELLOW100,
        PURE_YELLOW76,
        PURPLE,
        RED,
        SUNRISE57,
        /// <summary>
        /// WHITE is its own value, separate from WHITE84, WHITE100 and the other numbered whites.
        /// </summary>
        WHITE,
    }
}
