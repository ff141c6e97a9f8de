/*
 * Combines child skill conditions so that a skill may invoke when at least one child allows it.
 * The children are returned by GetConds and listed in ToString.
 */
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class OrCondGroup : ISkillCondition {
        [JsonProperty]
        private readonly ISkillCondition [] _conds;

        [JsonConstructor]
        public OrCondGroup(params ISkillCondition[] conds) {
            _conds = conds;
        }

        public ISkillCondition [] GetConds() {
            return this._conds;
        }

        public virtual bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false) {
            // Any stops at the first child that returns true. Children run in group mode, which
            // skips their base turn checks. An empty array yields false.
            return _conds.Any(cond => cond.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement: true));
        }

        public override string ToString() {
            var res = "OrCondGroup\n";
            if (this._conds != null) {
                this._conds.ToList().ForEach(cond => res += ("  " + cond +"\n"));
            }
            return res;
        }
    }
}
