/*
 * Skill condition that rejects every invocation, returning false whatever the skill, visitors or
 * group context.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class AlwaysFails : ISkillCondition {
        public AlwaysFails() { }

        public bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false) {
            return false;
        }
    }
}
