/*
 * Declares the effect side of a skill. It has four Invoke overloads, and each receives the skill,
 * a ModelVisitor, a TurnStateMachine and an ICalcMethod. They differ in one extra input: a
 * SkillValueContext, a list of all skills, a target skill, or nothing. ISkill's Invoke overloads
 * mirror these four but have no ICalcMethod argument.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills.Effects
{
    public interface ISkillEffect
    {
        string SkillUqId { get; set; }

        //スキルの基本値修正
        float Bonus { get; set; }

        //スキルの追加パラメータ
        string Param { get; }

        SkillType Type { get; }

        void Invoke(
                ISkill skill,
                ModelVisitor turnModel,
                SkillValueContext context,
                TurnStateMachine stateMachine,
                ICalcMethod method
            );

        void Invoke(
                ISkill skill,
                ModelVisitor turnModel,
                TurnStateMachine stateMachine,
                ICalcMethod method
            );

        void Invoke(
            ISkill skill,
            ModelVisitor turnModel,
            TurnStateMachine stateMachine,
            List<ISkill> allSkills,
            ICalcMethod method
          );

        void Invoke(
                ISkill skill,
                ISkill targetSkill,
                ModelVisitor turnModel,
                TurnStateMachine stateMachine,
                ICalcMethod method
            );
    }
}
