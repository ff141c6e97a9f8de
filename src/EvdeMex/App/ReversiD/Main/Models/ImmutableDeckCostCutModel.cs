/*
 * Holds a read-only cost-reduction entry filled from JSON once, in the constructor. Each value
 * falls back to a default when its key is missing: Type and CostCut to 0, Rarity to UNKNOWN and
 * CardId to null. Card stays null unless the card node validates.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public class ImmutableDeckCostCutModel : AppModel, IDeckCostCut
    {
        public ImmutableDeckCostCutModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// ショップ商品タイプ
        /// </summary>
        public int Type { get; private set; }

        /// <summary>
        /// レアリティ
        /// </summary>
        public Rarity Rarity { get; private set; }

        /// <summary>
        /// Cost軽減度<!-- null=すべて -->
        /// </summary>
        public int CostCut { get; private set; }

        /// <summary>
        /// 特定カードID<!-- null=指定なし -->
        /// </summary>
        public string CardId { get; private set; }

        /// <summary>
        /// 対象カードモデル
        /// </summary>
        public ImmutableCardModel Card { get; private set; }

        /// <summary>
        /// パース処理
        /// </summary>
        /// <param name="node"></param>
        private void Parse(JSONNode node)
        {
            Type = ParseJSONValue(node, "type", 0);
            Rarity = ParseEnum(node, "rarity", Rarity.UNKNOWN);
            CostCut = ParseJSONValue(node, "cost_cut", 0);
            // The (string) cast fixes the generic type as string, so the fallback is a null
            // string.
            CardId = ParseJSONValue(node, "card_id", (string) null);
            if (ValidateJSONValue(node, "card"))
            {
                // Card is a full card model built from the nested node, kept separately from the
                // plain CardId string.
                Card = new ImmutableCardModel(node["card"]);
            }
        }
    }
}
