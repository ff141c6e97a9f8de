/*
 * Skill effect categories for card skills, from buffs and damage through poison, curse and
 * dragon-scale effects.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
    public enum SkillType
    {
        /// <summary>
        /// Every member takes an implicit sequential value, so adding at the end keeps stored
        /// values stable, while inserting earlier shifts every later one, NONE included.
        /// </summary>
        UNKNOWN,
        DEBUFF,
        BUFF,
        PROTECTION,
        COUNTER,
        HEAL,
        DAMAGE,
        MOCK,
        POISON,
        AVOID,
        PARAM_CHANGE,
        LOCK_BS,
        DRAIN,
        EXPAND_HP,
        CELL_MODIFY, // 変色
        EXTENTION,
        CLOCK,
        UNDEAD, // 不死
        PENETRATE, // 防御力貫通
        SUMMON, // 召喚
        CONFUSION, // 混乱
        CURSE, // 呪い
        CURSE_BUFF, // 呪縛
        CURSE_DAMAGE, // 呪いダメージ
        SHIFT_CURSE, // 呪い移動
        COMPOSISION, // 属性変換
		STATUSUP,
        HASTE,
        DELAY,
        DRAGON_SCALE,
	    PREDATOR,       // デバフカウンター
        NONE,           // 種類なし（UNKNOWNとは別に、効果の種類が付いていないことを表す）
    }
}
