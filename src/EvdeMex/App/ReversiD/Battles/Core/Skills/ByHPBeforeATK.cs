/*
 * Scales a side's HP, as recorded at the start of the turn, by a configured factor. The factor and
 * the side come from JSON or from Newtonsoft.Json, and equality uses both.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;


namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class ByHPBeforeATK : AbstractCalcMethod
    {
        public ByHPBeforeATK(JSONNode param)
        {
            value = BattleUtils.ResolveParam_ForCalcMethod(param["param"]);
            target = ToEnum<SkillTarget>("target", param["var"]);
        }

        [Newtonsoft.Json.JsonConstructor]
        public ByHPBeforeATK(float value, SkillTarget target)
        {
            this.value = value;
            this.target = target;
        }

        public override float Value(ModelVisitor turnModel)
        {
            // The snapshots are static members of ModelVisitor rather than values read from the
            // turnModel argument. Any target other than SELF, including UNKNOWN, falls through to
            // the opponent's value.
            int lastTurnHpValue = (target == SkillTarget.SELF) ? ModelVisitor.Self_CurrentHP_At_TurnStart : ModelVisitor.Opponent_CurrentHP_At_TurnStart;

            // Example: 1200 HP at turn start with a factor of 0.25 gives 300.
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
            var other = obj as ByHPBeforeATK;
            if (other == null) { return false; }
            return other.value.IsEqualsFloat(value) && other.target == target;
        }

        [Newtonsoft.Json.JsonProperty]
        readonly float value;
        [Newtonsoft.Json.JsonProperty]
        readonly SkillTarget target;
    }
}
