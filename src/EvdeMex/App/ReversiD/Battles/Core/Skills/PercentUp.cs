/*
 * Turns a configured fraction into a raising factor, independent of the model: 0.25 yields 1.25,
 * while a negative value gives a factor below 1.
 */
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Skills;
using SimpleJSON;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Utils;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class PercentUp : AbstractCalcMethod
    {
        [JsonProperty]
        readonly float value;

        public PercentUp(JSONNode param)
        {
            var jsonArray = param["param"] as JSONArray;
            // When param is an array, only the first element that has an absl key is resolved;
            // otherwise the node itself is.
            value = (jsonArray == null) ? BattleUtils.ResolveParam_ForCalcMethod(param["param"]) : BattleUtils.ResolveParam_ForCalcMethod(jsonArray.Childs.FirstOrDefault(child => child["absl"] != null));
        }

        [JsonConstructor]
        public PercentUp(float value)
        {
            this.value = value;
        }

        public override float Value(ModelVisitor turnModel)
        {
            return 1f + value;
        }
    }
}
