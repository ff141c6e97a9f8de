/*
 * Pairs a caller-supplied card with its description text from a detail response, filling that
 * card's skill details in place.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// カード詳細のモデル
    /// </summary>
    public class CardDetailModel : AppModel, ICardDetail
    {
        public CardDetailModel(JSONNode node, MutableCardModel card)
        {
            Card = card;
            // ParseSkillDetail works on the passed instance, so the caller's object and Card are
            // the same object after construction; card must be non-null.
            Card.ParseSkillDetail(node);
            // Document stays null when the key is absent.
            Document = ParseJSONValue<string>(node, "document", null);
        }

        /// <summary>
        /// カードのモデルを取得する
        /// </summary>
        public MutableCardModel Card { get; private set; }

        /// <summary>
        /// カードの説明文を取得する
        /// </summary>
        public string Document { get; private set; }
    }
}
