/*
 * Turns a configured fraction into a reducing factor for the turn, independent of the model: a
 * value of 0.2 yields 0.8, and 1 yields 0.
 */
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using SimpleJSON;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Utils;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class PercentDown : AbstractCalcMethod
    {
        [JsonProperty]
        readonly float value;

        public PercentDown(JSONNode param)
        {
            var jsonArray = param["param"] as JSONArray;
            // An array param uses its first child carrying absl; any other node is resolved as a
            // whole.
            value = (jsonArray == null) ? BattleUtils.ResolveParam_ForCalcMethod(param["param"]) : BattleUtils.ResolveParam_ForCalcMethod(jsonArray.Childs.FirstOrDefault(child => child["absl"] != null));
        }

        [JsonConstructor]
        public PercentDown(float value)
        {
            this.value = value;
        }

        public override float Value(ModelVisitor turnModel)
        {
            return 1f - value;
        }
    }
}
