/*
 * Reads one VC item's fields from a JSON node in the constructor and exposes them through getters
 * that only this class or subclasses can set. The "item_id" key is read twice: once as the raw
 * string Id, and once as the VCItemId enum ItemId, which ImmutableVCItemListModel uses for
 * lookups. Each read passes its own fallback to the parser: an empty string, 0, false, or
 * VCItemId.UNKNOWN.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// VCのアイテムのモデル
    /// </summary>
    public class ImmutableVCItemModel : Common.Models.AppModel
    {
        /// <summary>
        /// ボックスの最大値を増やすためのID
        /// </summary>
        public const int ADD_MAX_BOX_SLOT = 5;

        /// <summary>
        /// Parse runs inside the constructor, so every property is filled before the object is
        /// handed out.
        /// </summary>
        public ImmutableVCItemModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// アイテムのIDを取得する
        /// </summary>
        /// <value>アイテムのIDの値。</value>
        public VCItemId ItemId { get; protected set; }

        /// <summary>
        /// アイテムのIDを取得する
        /// </summary>
        /// <value>アイテムのIDの値。</value>
        public string Id { get; protected set; }

        /// <summary>
        /// アイテムの名前を取得する
        /// </summary>
        /// <value>アイテムの名前の値。</value>
        public string Name { get; protected set; }

        /// <summary>
        /// アイテムの説明を取得する
        /// </summary>
        /// <value>アイテムの説明の値。</value>
        public string Description { get; protected set; }

        /// <summary>
        /// アイテムの価格を取得する
        /// </summary>
        /// <value>アイテムの価格の値。</value>
        public int Price { get; protected set; }

        /// <summary>
        /// アイテムの購入回数を取得する
        /// </summary>
        /// <value>アイテムの購入回数。</value>
        public int BuyCount { get; protected set; }

        /// <summary>
        /// アイテムの個数を取得する
        /// </summary>
        /// <value>アイテムの個数。</value>
        public int Count { get; protected set; }

        /// <summary>
        /// 購入可能であるかを取得する
        /// </summary>
        /// <value>購入可能であるか。</value>
        public bool Available { get; protected set; }

        public override string ToString()
        {
            // BuyCount and Count are not included in this text.
            return string.Format("[ImmutableVCItemModel: Id={0}, Name={1}, Description={2}, Price={3}, Available={4}, ItemId={5}]", Id, Name, Description, Price, Available, ItemId);
        }

        private void Parse(JSONNode node)
        {
            // Id keeps the raw "item_id" text even when the enum read at the end of Parse falls
            // back to UNKNOWN. An item this enum does not cover can still be told apart by Id.
            Id = ParseJSONValue<string>(node, "item_id", string.Empty);
            Name = ParseJSONValue<string>(node, "item_name", string.Empty);
            Description = ParseJSONValue<string>(node, "desc", string.Empty);
            Price = ParseJSONValue<int>(node, "price", 0);
            BuyCount = ParseJSONValue<int>(node, "buy_count", 0);
            Count = ParseJSONValue<int>(node, "count", 0);
            // With no "available" value the fallback is false, so such an item reads as not
            // purchasable.
            Available = ParseJSONValue<bool>(node, "available", false);
            // The same key as Id is read again as an enum, with VCItemId.UNKNOWN as the fallback.
            // Lookups by id in the list model compare against this property.
            ItemId = ParseEnum<VCItemId>(node, "item_id", VCItemId.UNKNOWN);
        }
    }
}
