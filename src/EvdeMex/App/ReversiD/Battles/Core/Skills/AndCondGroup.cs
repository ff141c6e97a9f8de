/*
 * Combines child skill conditions so that a skill may invoke only when every child allows it. The
 * children can be read back through GetConds or Children, and ToString lists them one per line.
 */
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class AndCondGroup : ISkillCondition {
        [JsonProperty]
        private readonly ISkillCondition [] _conds;

        [JsonConstructor]
        public AndCondGroup(params ISkillCondition [] conds) {
            _conds = conds;
        }

        public ISkillCondition [] GetConds() {
            return _conds;
        }

        [JsonIgnore]
        public ISkillCondition [] Children { get { return this._conds; } }

        public virtual bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false) {
            // All stops at the first child that returns false. Each child is told it runs inside a
            // group, so conditions such as FlipCount and IsLeader skip their base turn check. An
            // empty array yields true.
            return _conds.All(cond => cond.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement: true));
        }

        public override string ToString() {
            var res = "AndCondGroup\n";
            if (this._conds != null) {
                this._conds.ToList().ForEach(cond => res += ("  " + cond +"\n"));
            }
            return res;
        }
    }
}
