/*
 * Condition that passes when the current flip set holds exactly the configured number of pieces.
 * Outside a condition group it also requires the base check: the skill's own turn and not
 * prevented. Equality and hashing include the count.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Utils;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class ExactlyFlipCount : DefaultCondition {
        [JsonProperty]
        private readonly int _count;
        public ExactlyFlipCount(JSONNode param) {
            try {
                // Tries "piece_cond", then "flip", then resolves "var". Any exception leaves
                // Int32.MaxValue, so the condition effectively never passes.
                _count = SkillParamParser.Parse<int?> ("piece_cond", param) ??
                    SkillParamParser.Parse<int?> ("flip", param) ??
                    (int)BattleUtils.ResolveParam_ForCondition (param ["var"]); 
            } catch (Exception) {
                this._count = Int32.MaxValue;
            }
        }

        [JsonConstructor]
        public ExactlyFlipCount(int count) {
            this._count = count;
        }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false) {
            // A missing visitor, Flines or Flips leaves nothing to count, so the condition fails.
            if (visitor == null) { return false; }
            if (visitor.Flines == null) { return false; }
            if (visitor.Flines.Flips == null) { return false ; }
            // Inside a group the base turn and prevention check is skipped. For example, a count
            // of 3 passes with 3 flips but not with 2 or 4.
            return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement)) &&
                    visitor.Flines.Flips.Count == _count;
        }

        public override int GetHashCode() {
            // The count itself serves as the hash, so instances with equal counts hash alike, as
            // Equals requires.
            return this._count;
        }

        public override bool Equals(object obj) {
            if (!base.Equals(obj)) { return false; }
            var other = obj as ExactlyFlipCount;
            if (other == null) { return false; }
            return other._count == this._count;
        }
    }
}
