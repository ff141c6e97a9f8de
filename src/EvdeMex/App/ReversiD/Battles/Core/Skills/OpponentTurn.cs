/*
 * Condition that allows a skill only on the opposing side's turn, found by inverting the turn
 * region, and never while the skill is prevented.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class OpponentTurn : DefaultCondition {
        public OpponentTurn() { }
        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false) {
            return skill.Region == InvertRegion (mVisitor.TurnRegion) && !skill.IsPrevented;
        }
    }
}
