/*
 * Picks one back-stage card by effective ATK, which is the card's ATK times its back-stage buff
 * total from the turn model. It takes the highest when the stored string is "max" and the lowest
 * for any other string.
 */
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils.Essentials;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;

namespace EvdeMex.App.ReversiD.Battles.Core.Skills
{
    /// <summary>
    /// 控えステージの最もATKが高いキャラ・最もATKが低いキャラにスキルの対象を指定する
    /// </summary>
    public class ChooseByATK : AbstractCalcMethod
    {
        public ChooseByATK(JSONNode param)
        {
            minOrMax = (string)param["var"]["enum"];
        }

        [Newtonsoft.Json.JsonConstructor]
        public ChooseByATK(string minOrMax)
        {
            this.minOrMax = minOrMax;
        }

        public override IBattleCard Value(ModelVisitor turnModel, IEnumerable<IBattleCard> collection)
        {
            // An empty collection returns null before Max or Min, which would throw on an empty
            // sequence.
            if (!collection.Any()) { return null; }
            int atk = (minOrMax == "max") ? collection.Max(c => c.ATK * turnModel.GetBackStageBuffTotal(c.UqId)).RoundToInt() : collection.Min(c => c.ATK * turnModel.GetBackStageBuffTotal(c.UqId)).RoundToInt();
            // Effective ATK is rounded to an int on both sides, so ties resolve to the first card
            // in collection order.
            return collection.FirstOrDefault(card => (card.ATK * turnModel.GetBackStageBuffTotal(card.UqId)).RoundToInt() == atk);
        }

        public override int GetHashCode() { return minOrMax.GetHashCode(); }
        public override bool Equals(object obj)
        {
            var other = obj as ChooseByATK;
            if (other == null) { return false; }
            return other.minOrMax == minOrMax;
        }

        [Newtonsoft.Json.JsonProperty]
        readonly string minOrMax;
    }
}
