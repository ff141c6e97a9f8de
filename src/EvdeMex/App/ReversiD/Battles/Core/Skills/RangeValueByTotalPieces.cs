/*
 * Scales a value from max down to min as more cells were filled before the current piece was
 * placed.
 */
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using Newtonsoft.Json;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    public class RangeValueByTotalPieces : AbstractCalcMethod
    {
        [JsonProperty]
        readonly float min;
        [JsonProperty]
        readonly float max;

        [JsonConstructor]
        public RangeValueByTotalPieces(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public override float Value(ModelVisitor turnModel)
        {
            int numOfCard = turnModel.FilledCell_BeforePutPiece.Count();
            // 4 filled cells give max, 36 give min, 20 the midpoint; counts outside 4 to 36
            // extrapolate past the range.
            float result = min + (max - min) / 32f * (36 - numOfCard);
            return result;
        }
    }
}
