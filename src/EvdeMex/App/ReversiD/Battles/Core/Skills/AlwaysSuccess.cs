/*
 * Skill condition that permits every invocation, returning true whatever the skill, visitors, turn
 * or group context.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class AlwaysSuccess : ISkillCondition {
        public AlwaysSuccess() { }

        public bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false) {
            return true;
        }
    }
}
