/*
 * Declares plain battle data with no behaviour: the DmgType catalogue of damage, heal, poison,
 * curse and total-HP entries; a struct describing one cell change; structs holding self and enemy
 * curse results; BattleRecordInfo with the ids of one battle; and enums for the kind of cell a
 * piece is placed on and for reasons tied to cell effects.
 */
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// Members take implicit consecutive values from UNKNOWN = 0. Many come as a base kind plus a
    /// dragon-scale variant spelled either _WITH_DRAGON_SCALE or _WITH_DRAGONSCALE, so a text
    /// search for the variants needs both spellings.
    /// </summary>
    public enum DmgType
    {
        UNKNOWN,
        PROTECTION_SKILL_WHOLE,
        DRAGON_SCALE_SELF,
        DRAGON_SCALE_ENEMY,
        CURSE,
        CURSE_WITH_DRAGON_SCALE,
        CELL_DMG,
        CELL_HEAL,
        CELL_POISON_BY_UNDEAD_HEAL,
        CELL_POISON_BY_UNDEAD_HEAL_WITH_DRAGON_SCALE,
        SACRIFICE,
        ATK_INIT,
        BUFF_DEBUFF,
        ATK_IN_BACKSTAGE,
        CELL_BUFF,
        BUFF_BONUS,
        FLIP_BONUS,
        PROTECTION_ATK,
        ATK,
        HEAL_BY_PREDATOR,
        POISON_BY_UNDEAD_PREDATORS_HEAL,
        POISON_BY_UNDEAD_PREDATORS_HEAL_WITH_DRAGONSCALE,
        COUNTER_ATK_COEFFICIENT,
        COUNTER_ATK,
        SKILL_DMG,                            // スキル攻撃
        SKILL_DMG_WITH_PROTECTION,            // スキル攻撃(防御依存)
        COUNTER_SKILL_COEFFICIENT,            // スキル反射係数
        COUNTER_SKILL,                        // スキル反射
        HEAL_BY_DRAIN,
        HEAL_BY_DRAIN_WITH_DRAGONSCALE,
        POISON_BY_UNDEAD_DRAINS_HEAL,
        POISON_BY_UNDEAD_DRAINS_HEAL_WITH_DRAGONSCALE,
        DMG_BY_DRAIN,
        DMG_BY_DRAIN_WITH_DRAGONSCALE,
        HEAL,
        POISON_BY_UNDEAD_HEAL,
        POISON_BY_UNDEAD_HEAL_WITH_DRAGONSCALE,
        POISON,
        POISON_WITH_DRAGONSCALE,
        HEAL_BY_UNDEAD_POISON,
        SELF_INITIAL_TOTAL_HP,                      // 自分のTotalHP初期値  
        SELF_ADDITIONAL_TOTAL_HP,                   // 自分のTotalHPの増来数  
        SELF_INCLEASED_TOTAL_HP,                    // 自分のTotalHPの増来数 ※追加減少により変化した値
        ENEMY_INITIAL_TOTAL_HP,                     // 敵のTotalHP初期値  
        ENEMY_ADDITIONAL_TOTAL_HP,                  // 敵のTotalHPの増来数  
        ENEMY_INCLEASED_TOTAL_HP,                   // 敵のTotalHPの増来数 ※追加減少により変化した値
        ATK_WITHOUT_PROTECTION,               // 防御魔法なしの攻撃力  
        COUNTER_TOTAL,                        // カウンター合計
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    //----------------------------------------------------
    public struct ModificationInfo
    {
        /// <summary>
        /// Assigning this struct copies its fields, but cell is an interface-typed field, so the
        /// copy still refers to the same ICell object.
        /// </summary>
        public ICell cell;
        public Tribe tribe;
        public SpecialCellType special;
        public Region owner;
        public bool toEmpty;
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// In default(CursedPiecesInfo) both lists are null. Copying the struct shares the same two
    /// List objects, so adding to one copy's list shows in the other.
    /// </summary>
    public struct CursedPiecesInfo
    {
        public List<IBattleCard> Result_self;
        public List<IBattleCard> Result_enemy;
    }
    /// <summary>
    /// Has the same shape as CursedPiecesInfo but holds skills, so the same null default and list
    /// sharing apply.
    /// </summary>
    public struct CurseSkillsInfo
    {
        public List<ISkill> Result_self;
        public List<ISkill> Result_enemy;
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// バトル情報を保持する
    /// </summary>
    public class BattleRecordInfo
    {
        // ホスト側のバトルならTrue
        public bool IsHost;

        //相手はNPCならTrue
        public bool IsOpponentNPC;

        //相手のID
        public string OpponentID;

        // プレイヤーのID
        public string PlayerID;

        // ワールドのID
        public string WorldID;

        //エリアID
        public string AreaID;

        //ステージID
        public string StageID;

        //バトルID
        public string BattleID;
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    // 駒が置かれたセルの種類
    public enum PiecePlacedCellType
    {
        /// <summary>
        /// Most cell kinds come as a You (the player's own) and Both pair; question has no pair.
        /// </summary>
        unknown,
        /// <summary>
        /// Each You member directly precedes its Both partner, so with implicit values a Both
        /// member equals its You member + 1: allYou is 1 and allBoth is 2, and godYou + 1 is
        /// godBoth.
        /// </summary>
        allYou,
        allBoth,
        godYou,
        godBoth,
        demonYou,
        demonBoth,
        dragonYou,
        dragonBoth,
        lowAttackYou,
        lowAttackBoth,
        highAttackYou,
        highAttackBoth,
        healYou,
        healBoth,
        nullifyYou,
        nullifyBoth,
        question,
    }

    /// <summary>
    /// UNKNOWN comes first, so an unset Reason reads as UNKNOWN.
    /// </summary>
    public enum Reason
    {
        UNKNOWN,
        HAS_CELL_CHARA_BUFF,
        HAS_CELL_TRIBE,
        HAS_CELL_HEAL,
        HAS_CELL_DMG_A,
        HAS_CELL_DMG_B,
        HAS_CELL_SAVOID,
    }
}
