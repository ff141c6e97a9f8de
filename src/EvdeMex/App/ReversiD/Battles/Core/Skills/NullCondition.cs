/*
 * Condition that never allows invocation. All instances are equal and share a hash taken from the
 * type name, so any two are interchangeable as keys.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class NullCondition : ISkillCondition {
        public NullCondition() { }

        public bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false) {
            return false;
        }

        public override int GetHashCode() {
            return base.GetType().FullName.GetHashCode();
        }

        public override bool Equals(object obj) {
            if (obj == null) { return false; }
            return obj as NullCondition != null;
        }
    }
}
