/*
 * Condition that allows a skill on either side's turn and refuses it only while the skill is
 * prevented.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class BothTurn : DefaultCondition {
        public BothTurn() { }
        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false) {
            return !skill.IsPrevented;
        }
    }
}
