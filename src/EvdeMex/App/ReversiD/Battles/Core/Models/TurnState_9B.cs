/*
 * Defines a chain of turn steps, each a TurnState subclass with a code and label: aura poison,
 * deadly-poison level-up, curse transfer, tile-change effects, turn-count countdown, and
 * haste/delay. In most steps HasToBeExec filters InvokingSkills into a list stored on the
 * RoutingVisitor (Invoked_9C, Invoked_9D and so on), and Exec then reads that same list, so
 * HasToBeExec must run first on the same visitor. TurnState_9B is the exception and builds its
 * list inside Exec. TurnState_9C has no Exec of its own in this class.
 */
using System;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Common;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
  // —— 毒（オーラ）スキルの発動ターン
  class TurnState_9B : TurnState
  {
    public TurnState_9B()
      : base("9B", "毒（オーラ）")
    {
      IsConditional = true; // HP>0のとき実行する
    }

    /// <summary>
    /// Passes only when the base check passes and own HP, computed in the CALUCULATE_ALL context,
    /// is above zero.
    /// </summary>
    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
      // HP>0のとき実行する
      return base.HasToBeExec(visitor, mVisitor) && mVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.CALUCULATE_ALL) > 0;
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
    {
      // A null placed skill means nothing was placed, so every skill that can invoke passes the
      // filter below.
      var placedSkill = mVisitor.PlacedSkill;

      // The skill placed this turn is matched by UqId and left out, so this step does not invoke
      // it.
      var invokedSkills = InvokingSkills
        .Where(skill => skill.CanInvoke(mVisitor, visitor) && (placedSkill == null || placedSkill.UqId != skill.UqId))
        .ToList();
      invokedSkills.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine));
      // Assigned after invoking, so the visitor holds exactly the skills this step ran.
      visitor.Invoked_9B = invokedSkills;
    }

    public override TurnState Clone()
    {
      return CloneInternal(new TurnState_9B());
    }
  }

  // —— 猛毒のレベルアップ
  class TurnState_9C : TurnState
  {
    public TurnState_9C()
      : base("9C", "猛毒のレベルアップ")
    {
      IsConditional = true; // HP>0のとき実行する
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
      // Poison skills are matched against the region opposite the current turn region, so the
      // level-up applies to the other side's skills.
      var invertRegion = BattleUtils.InvertRegion(mVisitor.TurnRegion);
      visitor.Invoked_9C =  InvokingSkills
          .Where(deadlyPoison => deadlyPoison.Region == invertRegion && !deadlyPoison.IsPrevented && !deadlyPoison.IsDead)
          .ToList();
      // Count is checked before HP, and the HP checked here is the enemy's, not own HP. Invoked_9C
      // is assigned even when this returns false.
      return visitor.Invoked_9C.Count > 0 && mVisitor.CalculateHP(SkillTarget.ENEMY, DamageCalculationContext.CALUCULATE_ALL) > 0;
    }

    public override TurnState Clone()
    {
      return CloneInternal(new TurnState_9C());
    }
  }

  // —— 呪い移しスキル
  class TurnState_9D : TurnState
  {
    public TurnState_9D()
      : base("9D", "呪い移しスキル")
    {
      IsConditional = true; // HP>0のとき実行する
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
      /*
       * 呪い移し系スキルが発動対象の場合
       * ・スキルが生存しているスキル又は、召喚スキル、キープスキルで
       * ・現在の盤面から決定できるもので、
       * ・現在の自分のリージョンと呪い移し系スキルのリージョンが一致する場合を抽出
       */
      visitor.Invoked_9D = InvokingSkills
        .Where(skill => !skill.IsDead && skill.Region == mVisitor.TurnRegion)
        .Where(skill => (skill.IsSummonedSkill && skill.CanStart(mVisitor, visitor) ||
                         skill.IsKeep && skill.CanStart(mVisitor, visitor) ||
                         visitor.Invoked_AllSkills.Contains(skill) || mVisitor.IsInvokedCompositeChild(skill)
              ))
        .ToList();
      return visitor.Invoked_9D.Count > 0;
    }
    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
    {
      // Sorted before the loop so skills run in invocation order.
      visitor.SortAsInvokedOrder(visitor.Invoked_9D);
      visitor.Invoked_9D.ForEach(skill =>
      {
        skill.Invoke(skill, mVisitor, stateMachine);
        // Kept skills stay alive. For life-time clock skills, the start condition is replaced by a
        // DefaultCondition after they are invoked.
        if (skill.IsKeep)
        {
          if (SkillUtils.IsLifeTimeClockSkill(skill))
          {
            var ct = skill.Condition_Start.GetType();
            // The check uses the type name, so a condition that is already a DefaultCondition is
            // not replaced again. The return only ends this lambda call, and the loop goes on with
            // the next skill.
            if (ct.Name == "DefaultCondition")
            {
              return;
            }
            skill.OverrideCondition_Start(new DefaultCondition());
          }
        }
        else if (skill.IsPrimary)
        {
          // Removing from InvokingSkills here does not disturb the loop, because the loop walks
          // Invoked_9D, which is a separate list.
          skill.IsDead = true;
          InvokingSkills.Remove(skill);
        }
      });
    }
    public override TurnState Clone()
    {
      return CloneInternal(new TurnState_9D());
    }
  }


  // —— マス変更の影響のスキルモデル変更
  class TurnState_10A : TurnState
  {
    public TurnState_10A()
      : base("10A", "マス変更")
    {
      IsConditional = true; // HP>0のとき実行する
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
      // On a pass traverse this step never runs, and Invoked_10A is not reassigned.
      if( mVisitor.IsPassTraverse )
      {
        return false;
      }

      /*
       * 今回発動しているスキルのうち、発動対象で抑止されていないものを抽出
       */
        visitor.Invoked_10A = visitor.Invoked_AllSkills
            .Where(skill => {
                return InvokingSkills.Contains(skill) && !skill.IsPrevented;
            })
            .ToList();
        return mVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.CALUCULATE_ALL) > 0 && visitor.Invoked_10A.Count > 0;
    }
    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
    {
      visitor.Invoked_10A.ForEach(skill =>
      {
        skill.Invoke(skill, mVisitor, stateMachine);
        // Primary skills are marked dead but, unlike in 9D, stay in InvokingSkills.
        if (skill.IsPrimary)
        {
          skill.IsDead = true;
        }
      });
    }

    public override TurnState Clone()
    {
      return CloneInternal(new TurnState_10A());
    }
  }

  // —— ターン制スキルのカウントダウン
  class TurnState_10B : TurnState
  {
    public TurnState_10B()
      : base("10B", "ターン制スキルのカウントダウン")
    {
      IsConditional = true; // HP>0のとき実行する
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
      // 自HP or 相手HP == 0 なら実行しない
      if (mVisitor.CalculateHP(SkillTarget.SELF, DamageCalculationContext.CALUCULATE_ALL) <= 0
          || mVisitor.CalculateHP(SkillTarget.ENEMY, DamageCalculationContext.CALUCULATE_ALL) <= 0)
      {
        return false;
      }
      /*
       * 時間制限のあるカウント型スキル（生存監視・時限爆弾）のうち、
       * 抑止されておらず発動可能なものを抽出
       */
      visitor.Invoked_10B =  InvokingSkills
          .Where(skill => {
              // Only LifeTimeWatcherDef or ClockBombWatcherDef skills qualify; any other
              // definition type is dropped.
              var def = skill.SkillDef;
              var lifeTimeDef = def as LifeTimeWatcherDef;
              var clockBombDef = def as ClockBombWatcherDef;
              if (lifeTimeDef == null && clockBombDef == null)
              {
                  return false;
              }
              // For example, a LifeTimeWatcherDef with Duration 3 goes on to the prevention and
              // CanInvoke checks, while a Duration of int.MaxValue is excluded.
              var duration = lifeTimeDef != null ? lifeTimeDef.Duration : clockBombDef.Duration;
              if (duration == int.MaxValue)
              {
                  return false;
              }
              return !skill.IsPrevented && skill.CanInvoke(mVisitor, visitor);
          })
          .ToList();
      return visitor.Invoked_10B.Count > 0;
    }
    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
    {
      visitor.Invoked_10B.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine));
    }

    public override TurnState Clone()
    {
      return CloneInternal(new TurnState_10B());
    }
  }

  // —— ヘイスト／ディレイ：時限カウント操作
  class TurnState_10D : TurnState
  {
    public TurnState_10D()
      : base("10D", "ヘイスト／ディレイ：時限カウント操作")
    {
      IsConditional = true; // HP>0のとき実行する
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
      if( mVisitor.IsPassTraverse )
      {
        return false;
      }

      /*
       * 死亡しておらず発動可能で、今回発動しているスキルを抽出
       */
      visitor.Invoked_10D = InvokingSkills
          .Where(skill => !skill.IsDead && skill.CanInvoke(mVisitor, visitor) && visitor.Invoked_AllSkills.Contains(skill))
          .ToList();

      return visitor.Invoked_10D.Count > 0;
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
    {
      // 発動順はヘイスト／ディレイの優先度の昇順とする
      visitor.Invoked_10D.OrderBy(SkillUtils.GetHasteDelayPriority)
          .ToList()
          .ForEach(skill =>
          {
            skill.Invoke(skill, mVisitor, stateMachine);
            // This assigns rather than only sets. A non-primary skill ends with IsDead false even
            // if its Invoke set it to true.
            skill.IsDead = skill.IsPrimary;
          });
    }

    public override TurnState Clone()
    {
      return CloneInternal(new TurnState_10D());
    }
  }
}
