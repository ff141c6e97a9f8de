/*
 * Condition that compares the flip counter's ExFlipCount, taken for whoever's turn it is via
 * IsPlayersTurn, against a configured threshold. Unlike the base, it checks neither the skill's
 * region nor whether the skill is prevented.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using SimpleJSON;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills {
    public class ExFlipCount : DefaultCondition {
        [JsonProperty]
        private readonly int _count;
        [JsonProperty]
        private readonly string _compare;
        public ExFlipCount (JSONNode param) {
            this._count = SkillParamParser.Parse<int> ("flip_cond", param); 
            // The operator defaults to "==" when "compare" is absent.
            this._compare = SkillParamParser.Parse<string> ("compare", param, "=="); 
        }

        [JsonConstructor]
        public ExFlipCount(int count, string compare) {
            this._count = count;
            this._compare = compare;
        }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false) {
            var count = mVisitor.FlipCounter.ExFlipCount (mVisitor.IsPlayersTurn);
            var res = false;
            // For example, a threshold of 2 with ">=" passes at 2 or 3 flips, while "==" passes
            // only at 2.
            switch (_compare) {
            case ">=":
                res = count >= _count;
                break;
            case "<=":
                res = count <= _count;
                break;
            // Any other operator string, including ">" or null, falls back to equality.
            default: // "=="
                res = count == _count;
                break;
            }
            return res;
        }
    }
}
