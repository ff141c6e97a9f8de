/*
 * Turn state for the piece-flip step. Unless the traversal is a pass, it marks dead every skill on
 * the most recently flipped cell that has no FlippedSelf condition, then records those skills on
 * the routing visitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvdeMex.App.ReversiD.Battles.Core.Skills;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Battles.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// ターン状態-駒反転
    /// </summary>
    class TurnState_5B : TurnState
    {
        public TurnState_5B() : base("5B", "駒反転") {}

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine, ITurnStatePresentation presentation, IPresentationVisitorFactory pFactory)
        {
            // Pass traversals skip the step entirely, so Invoked_5B keeps whatever value it
            // already held.
            if (mVisitor.IsPassTraverse)
            {
                return;
            }
            // Last() throws on an empty list, so this step needs at least one recorded flip.
            ILocation flipLoc = visitor.Flipped.Last().Location;
            // Skills that carry a FlippedSelf condition stay alive here; TurnState_5C evaluates
            // those.
            List<ISkill> diedSkill = stateMachine.AllSkills.Where((skill)=>skill.HasLocation&&skill.Location.Equals(flipLoc) && Core.Skills.Skill.GetSkillCondition<FlippedSelf>(skill) == null).ToList();
            diedSkill.ForEach((skill)=> { skill.IsDead = true; });
            mVisitor.UpdateProtectionCounterValue();
            visitor.Invoked_5B = diedSkill;
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_5B());
        }
    }
}
