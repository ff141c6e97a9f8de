/*
 * Declares the skill contracts of the battle core. ISkill bundles identity, flags, placement, an
 * ISkillEffect, an ICalcMethod and two ISkillConditions (Condition_Start and Condition), and it
 * has CanStart and CanInvoke checks. Alongside it are clock definitions and their display kinds,
 * the on-board display, and the aura and combo filters. ICalcMethod is a set of Value overloads
 * that turn models, skills or collections into a number, a card, a filtered collection or a skill
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Core.Skills.Effects;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public enum SkillValueContext
    {
        UNKNOWN,
        DRAIN_DMG,
        DRAIN_HEAL,
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// Parallels ClockType but does not match it: here the bomb member is CLOCK_BOMB where
    /// ClockType has CLOCKBOMB, and value 3 is NONE here but CONTENT there. Casting between the two
    /// by number therefore turns CONTENT into NONE.
    /// </summary>
    public enum ClockViewType
    {
        UNKNOWN,
        LIFETIME,
        CLOCK_BOMB,
		// The names the views and presentations use as well.
		NONE,
	}
}

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// Duration has only a getter; DecrementDuration is the member declared here for lowering it.
    /// </summary>
    public interface IClockSkillDef : ISkillDef
    {
        ClockType ClockType { get; }
        int Duration { get; }

        void DecrementDuration();
    }
}


namespace EvdeMex.App.ReversiD.Battles.Core.Skills.Effects
{
    public enum ClockType
    {
        UNKNOWN,
        LIFETIME,
        CLOCKBOMB,
        CONTENT,
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// If the IEnumerator members are implemented as iterators, their bodies run only as a caller
    /// advances the returned enumerator, so calling PoisonToHeal without iterating the result does
    /// nothing.
    /// </summary>
    public interface ISkillDisplay : IDisplay, IHpBarEffector
    {
        bool HasOnBoardEffect { get; }

        IEnumerator FxOnBoard(IEnumerator callback);
        void SetPosition(float x, float y);
        IEnumerator PoisonToHeal();
        IEnumerator HealToPoison();
        void AddProtection(float protection);
        void AddProtection_For_Undead_Convert(float protection_for_undead_convert);
        void AddEnhance(float enhance);

        IEnumerator EnhanceExpressions { get; }
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public interface ISkillCondition
    {
        /// <summary>
        /// calledAsGroupElement defaults to false, so callers that omit it pass false.
        /// </summary>
        bool CanInvoke(
                ISkill skill,
                ModelVisitor mVisitor,
                RoutingVisitor visitor,
                bool calledAsGroupElement = false
            );
    }
}
namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public enum AssetType
    {
        PIECE,
        CHARA,
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.ViewModels
{
    public enum ExpressionType
    {
        BONUS,
        PENALTY,
        ANY,
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    //Filter4: 配置したカードにオーラが必要かどうかを表すフィルター
    public enum AuraFilter
    {
        //オーラが必要かどうかを問わない
        IgnoreAura,
        //オーラを必要とする
        RequiredAura,
        //オーラが必要であってはならない
        NeverAura
    }

    //Filter5: 配置したカードにコンボが必要かどうかを表すフィルター
    public enum ComboFilter
    {
        //コンボが必要かどうかを問わない
        IgnoreCombo,
        //コンボを必要とする
        RequiredCombo,
        //コンボが必要であってはならない
        NeverCombo
    }
}

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// The overloads are told apart by their parameters. Value() alone returns a float, and the
    /// card-collection overload returns a single IBattleCard. The cell overload narrows cells with
    /// filters around a center for a region, using a RandomSeed. Value&lt;T&gt;() returns whatever
    /// type the caller names.
    /// </summary>
    public interface ICalcMethod
    {
        float Value();
        float Value(ModelVisitor turnModel);
        float Value(ModelVisitor turnModel, ISkill skill);
        IBattleCard Value(ModelVisitor turnModel, IEnumerable<IBattleCard> collection);
        IEnumerable<T> Value<T>(ModelVisitor turnModel, ISkill skill, IEnumerable<T> exceptions);
        List<ISkill> Value(ModelVisitor turnModel, ISkill skill, List<ISkill> targetSkills);
        T Value<T>();
        IEnumerable<ICell> Value(
                IEnumerable<ICell> cells,
                IEnumerable<ICellFilter> filters,
                ILocation center,
                Region skillRegion,
                RandomSeed seed
            );
    }
}
namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public interface ISkill
    {
        //ID
        string Id { get; }
        string UqId { get; }
        //スキル名
        string Name { get; }
        //スキル説明
        string Description { get; }

        bool Comboable { get; }

        bool IsTrap { get; }
        bool IsAura { get; }
        bool IsKeep { get; }

        bool NeedIcon { get; }

        //スキル本体のメソッド
        ISkillEffect Effect { get; }

        //スキル値の計算方法
        ICalcMethod Method { get; }

        //スキルを展開できるかを調べる
        ISkillCondition Condition_Start { get; }

        //スキルを発動できるかを調べる
        ISkillCondition Condition { get; }

        //レベル
        int Level { get; }

        //単体スキルかどうか
        bool IsPrimary { get; }

        SkillType Type { get; }

        //スキルが配置される場所
        ILocation Location { get; }

        //場所指定スキルかどうか
        bool HasLocation { get; }

        Region Region { get; }

        //スキルマスターデータ
        ISkillDef SkillDef { get; }

        //スキル無効を受けているかどうか
        bool IsPrevented { get; }

        //スキルが発動したかどうか
        bool IsStarted { get; set; }

        //死亡フラグ
        bool IsDead { get; set; }

        //複合スキルかどうかを表すフラグ
        bool IsComposite { get; }

        bool IsSummonedSkill { get; set; }

        void Privent(bool eternal);
        void UnPrivent();
        void OverrideCondition_Start(ISkillCondition cond_start);
        void OverrideCondition(ISkillCondition cond);
        void Invoke(ISkill skill, ModelVisitor turnModel, SkillValueContext context, TurnStateMachine stateMachine);
        void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine);
        void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills);
        void Invoke(ISkill skill, ISkill targetSkill, ModelVisitor turnModel, TurnStateMachine stateMachine);
        /// <summary>
        /// These two checks take the same ModelVisitor and RoutingVisitor pair as
        /// ISkillCondition.CanInvoke, but without its calledAsGroupElement flag.
        /// </summary>
        bool CanStart(ModelVisitor mVisitor, RoutingVisitor visitor);
        bool CanInvoke(ModelVisitor mVisitor, RoutingVisitor visitor);
        ISkill Clone();
        /// <summary>
        /// IBackStage has the same Clone and FixReference pair, but its FixReference takes only
        /// cards, while this one takes every card and every skill.
        /// </summary>
        void FixReference(IEnumerable<IBattleCard> allCards, IEnumerable<ISkill> allSkills);
    }
}
