/*
 * Parses an othelloto grade result: the grade, price, A and S rates, the cards added and the cards
 * upgraded, along with each upgraded card's up_level. The card lists and the level map are created
 * on every parse, so they are non-null even when their arrays are absent. Grade is set only when
 * "grade" validates and otherwise keeps its default. GetUpLevel looks up the levels stored during
 * Parse.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// おせろのグレード用情報.
    /// </summary>
    public class OthellotoGradeModel : AppModel, IOthellotoGrade
    {
        // アップするカード.
        private Dictionary<ImmutableCardModel, int> mUpCardLevels;

        public OthellotoGradeModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// 取得したグレード.
        /// </summary>
        /// <value>The grade.</value>
        public OthellotoGrade Grade { get; private set; }

        /// <summary>
        /// 払う負金額.
        /// </summary>
        /// <value>The price.</value>
        public int Price { get; private set; }

        /// <summary>
        /// Aが出る確率.
        /// </summary>
        /// <value>The a rate.</value>
        public int A_Rate { get; private set; }

        /// <summary>
        /// sが出る確率.
        /// </summary>
        /// <value>The s rate.</value>
        public int S_Rate { get; private set; }

        /// <summary>
        /// 追加されるカード.
        /// </summary>
        /// <value>The added cards.</value>
        public List<ImmutableCardModel> AddedCards { get; private set; }

        /// <summary>
        /// アップされるカード.
        /// </summary>
        /// <value>The up cards.</value>
        public List<ImmutableCardModel> UpCards { get; private set; }

        /// <summary>
        /// アップするカードのUP値を取得する.
        /// </summary>
        /// <returns>The up level.</returns>
        /// <param name="upCard">Up card model.</param>
        public int GetUpLevel(ImmutableCardModel upCard)
        {
            // Returns 0 for a card that is not in the map; pass an instance taken from UpCards,
            // since those are the stored keys.
            int val = 0;
            mUpCardLevels.TryGetValue(upCard, out val);
            return val;
        }

        private void Parse(JSONNode node)
        {
            if (ValidateJSONValue(node, "grade"))
            {
                // Rewrites the caller's node in place, so a value x becomes "grade_x" before
                // ParseEnum maps it, with UNKNOWN as the fallback. Parsing the same node again
                // would add the prefix twice.
                node["grade"] = "grade_" + (string)node["grade"];
                this.Grade = ParseEnum<OthellotoGrade>(node, "grade", OthellotoGrade.UNKNOWN);
            }
            this.Price = ParseJSONValue<int>(node, "price");
            this.A_Rate = ParseJSONValue<int>(node, "a_rate");
            this.S_Rate = ParseJSONValue<int>(node, "s_rate");
            this.AddedCards = new List<ImmutableCardModel>();
            if (ValidateJSONValue(node, "add_card"))
            {
                var cards = node["add_card"].AsArray;
                foreach(var i in cards)
                {
                    var card = new ImmutableCardModel(i);
                    this.AddedCards.Add(card);
                }
            }
            this.UpCards = new List<ImmutableCardModel>();
            this.mUpCardLevels = new Dictionary<ImmutableCardModel, int>();
            if (ValidateJSONValue(node, "up_card"))
            {
                var cards = node["up_card"].AsArray;
                foreach(var i in cards)
                {
                    var card = new ImmutableCardModel(i);
                    this.UpCards.Add(card);

                    // up_level is read from the same array element that built the card, so each
                    // upgraded card gets its own level.
                    var upLevel = ParseJSONValue<int>(i, "up_level");
                    this.mUpCardLevels[card] = upLevel;
                }
            }
        }
    }
}
