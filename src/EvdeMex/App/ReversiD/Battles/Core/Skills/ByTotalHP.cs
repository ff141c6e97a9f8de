/*
 * Scales the own side's total HP increase by the sum of a percentage factor and an offset, both
 * read from JSON or Newtonsoft.Json. The HP increase is read from the damage registry entry
 * SELF_INCLEASED_TOTAL_HP.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// Json中 "Method" : "byTotalHP" の時、使用する
    /// </summary>
    public class ByTotalHP : AbstractCalcMethod
    {
        public ByTotalHP(JSONNode param)
        {
            // A null node leaves both fields at 0, so both Value overloads then return 0.
            if (param == null) { return; }
            _value = BattleUtils.ResolveParamPercent(
                SkillParamParser.Parse("per", param, 100f)
            );
            _offset = SkillParamParser.Parse("offset", param, 1f);
        }

        [Newtonsoft.Json.JsonConstructor]
        public ByTotalHP(float value, float offset)
        {
            _value = value;
            _offset = offset;
        }

        public override float Value() { return _offset + _value; }
        /// <summary>
        /// The registry value is truncated to an int first; for example, 500 with offset 1 and
        /// factor 0.2 gives 500 × 1.2 = 600.
        /// </summary>
        public override float Value(Models.ModelVisitor turnModel) { return (int)turnModel.DmgRegistry.Value(Models.DmgType.SELF_INCLEASED_TOTAL_HP) * (_offset + _value); }

        [Newtonsoft.Json.JsonProperty]
        readonly float _value;
        [Newtonsoft.Json.JsonProperty]
        readonly float _offset;

        public override int GetHashCode() { return _value.GetHashCode(); }
        public override bool Equals(object obj)
        {
            var other = obj as ByTotalHP;
            return other != null && _value.IsEqualsFloat(other._value);
        }
    }
}
