/*
 * Scales the current HP of one side by a factor. The factor and the side come from a JSON
 * "param"/"var" node or from Newtonsoft.Json. Value asks the turn model for that side's HP with
 * every damage source applied, then multiplies.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// Json中 "Method" : "ByHP" の時、使用する
    /// </summary>
    public class ByCurrentHP : AbstractCalcMethod
    {
        public ByCurrentHP(JSONNode param)
        {
            value = BattleUtils.ResolveParam_ForCalcMethod(param["param"]);
            target = ToEnum<SkillTarget>("target", param["var"]);
        }

        [Newtonsoft.Json.JsonConstructor]
        public ByCurrentHP(float value, SkillTarget target)
        {
            this.value = value;
            this.target = target;
        }

        public override float Value(ModelVisitor turnModel)
        {
            // HP for the configured target comes from the turn model under the CALUCULATE_ALL
            // context; for example, 800 HP with a factor of 0.1 yields 80.
            int lastTurnHpValue = turnModel.CalculateHP(target, DamageCalculationContext.CALUCULATE_ALL);
            return (lastTurnHpValue * value);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + value.GetHashCode();
            hash = hash * 23 + target.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ByCurrentHP;
            if (other == null) { return false; }
            // Factors are compared with IsEqualsFloat rather than ==, and the target must match
            // exactly.
            return other.value.IsEqualsFloat(value) && other.target == target;
        }

        [Newtonsoft.Json.JsonProperty]
        readonly float value;
        [Newtonsoft.Json.JsonProperty]
        readonly SkillTarget target;
    }
}
