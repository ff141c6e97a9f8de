/*
 * Keeps the set of card ids listed under reference_card_id, so callers can ask whether a given
 * card id is referenced.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// カードボックス参照情報のモデルクラス
    /// </summary>
    public class CardBoxReferenceModel : AppModel, ICardBoxReference
    {
        private Dictionary<string, bool> mReferenceCards = new Dictionary<string, bool>();

        // コンストラクタ
        public CardBoxReferenceModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// カード存在チェック
        /// </summary>
        public bool Exists(string cardId)
        {
            // Null ids return false, because Dictionary.ContainsKey throws on a null key.
            if (cardId == null)
            {
                return false;
            }

            return mReferenceCards.ContainsKey(cardId);
        }

        // パース
        private void Parse(JSONNode node)
        {
            if (node == null)
            {
                return;
            }

            var ary = node["reference_card_id"].AsArray;
            foreach (JSONNode cardId in ary)
            {
                // Assigning through the indexer collapses duplicate ids into one entry instead of
                // throwing as Add would; the stored value is always true, so only the keys matter.
                mReferenceCards[cardId.Value] = true;
            }
        }
    }
}
