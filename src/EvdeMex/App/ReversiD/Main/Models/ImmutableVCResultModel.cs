/*
 * Holds the result of buying a VC item. It stores the purchased item's id, given by the caller,
 * and before/after pairs read from the response JSON. The VC pair is always built. Stamina and
 * MaxBoxSlot are built only when their "_before" key validates; otherwise they stay null, so
 * readers must null-check them.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// アイテムの購入結果のモデル
    /// </summary>
    public class ImmutableVCResultModel : Common.Models.AppModel
    {
        /// <summary>
        /// ItemId comes from the caller, not from the JSON, and is set before Parse reads the node.
        /// </summary>
        public ImmutableVCResultModel(VCItemId itemId, JSONNode node)
        {
            ItemId = itemId;
            Parse(node);
        }

        /// <summary>
        /// 購入したアイテムのIDを取得する
        /// </summary>
        /// <value>購入したアイテムのIDの値。</value>
        public VCItemId ItemId { get; private set; }

        /// <summary>
        /// VCのデータを取得する
        /// </summary>
        /// <value>VCのデータの値。</value>
        public ImmutableBeforeAfterModel<int> VC { get; private set; }

        /// <summary>
        /// 体力のデータを取得する
        /// </summary>
        /// <value>体力のデータの値。</value>
        public ImmutableBeforeAfterModel<int> Stamina { get; private set; }

        /// <summary>
        /// ボックスの最大値のデータを取得する
        /// </summary>
        /// <value>ボックスの最大値のデータの値。</value>
        public ImmutableBeforeAfterModel<int> MaxBoxSlot { get; private set; }

        public override string ToString()
        {
            // ItemId is left out here. string.Format writes a null Stamina or MaxBoxSlot as empty
            // text.
            return string.Format("[ImmutableVCResultModel: VC={0}, Stamina={1}, MaxBoxSlot={2}]", VC, Stamina, MaxBoxSlot);
        }

        private void Parse(JSONNode node)
        {
            // The "vc" pair is built without a presence check, using 0 as its fallback.
            VC = new ImmutableBeforeAfterModel<int>(node, "vc", 0);

            // Only the "stamina_before" key is tested. When it is missing, Stamina is never
            // assigned and remains null.
            if (ValidateJSONValue(node, "stamina_before")) {
                Stamina = new ImmutableBeforeAfterModel<int>(node, "stamina", 0);
            }

            // Same pattern: MaxBoxSlot stays null unless "max_box_slot_before" validates.
            if (ValidateJSONValue(node, "max_box_slot_before")) {
                MaxBoxSlot = new ImmutableBeforeAfterModel<int>(node, "max_box_slot", 0);
            }
        }
    }
}
