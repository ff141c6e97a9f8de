/*
 * Condition that passes only for the skill held by the own deck's leader, matched by unique id.
 * Outside a condition group it also requires the base turn and prevention check.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Interfaces;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class IsLeader : DefaultCondition {
        public IsLeader() {}

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false) {
            IBattleCard leader = visitor.Deck_Self.Leader;
            // IsPrimary picks which leader slot to compare. A leader with that slot empty fails.
            bool isLeader = skill.IsPrimary ? (leader.Skill_Primary != null && leader.Skill_Primary.UqId == skill.UqId) 
                                            : (leader.Skill_Secondary != null && leader.Skill_Secondary.UqId == skill.UqId);
            return isLeader &&
                (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement));
        }
    }
}
