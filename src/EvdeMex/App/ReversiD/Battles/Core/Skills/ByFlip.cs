/*
 * Yields a value proportional to the number of pieces flipped: the count of flips in the turn
 * model's flip lines times a factor taken from JSON or Newtonsoft.Json.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// Json中 "Method" : "ByFlip" の時、使用する
    /// </summary>
    public class ByFlip : AbstractCalcMethod
    {
        public ByFlip(JSONNode param)
        {
            _value = BattleUtils.ResolveParam_ForCalcMethod(param["param"]);
        }

        [Newtonsoft.Json.JsonConstructor]
        public ByFlip(float value)
        {
            _value = value;
        }

        public override float Value(ModelVisitor turnModel)
        {
            // Example: 5 flips with a factor of 20 gives 100, and no flips gives 0 whatever the
            // factor.
            return turnModel.FLines.Flips.Count * _value;
        }

        [Newtonsoft.Json.JsonProperty]
        readonly float _value;

        public override int GetHashCode() { return _value.GetHashCode(); }
        public override bool Equals(object obj)
        {
            var other = obj as ByFlip;
            return other != null && _value.IsEqualsFloat(other._value);
        }
    }
}
