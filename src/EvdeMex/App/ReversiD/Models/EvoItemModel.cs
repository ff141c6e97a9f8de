/*
 * Describes one evolution item that is both an owned material and a shop item. Parse reads the
 * item fields, sets the item's own display period, then hands the node to ParseShopItem for goods
 * id, price, stock and sales. Order comes from the caller, which passes the item's index in the
 * response.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Models
{
	public class EvoItemModel : AbstractShopItemModel, IEvoItem
	{
		public EvoItemModel(JSONNode node, int order = 0)
		{
			Parse(node);
			Order = order;
		}

		/// <summary>
		/// 進化素材の種別
		/// </summary>
		public EvolutionItemType Type { get; private set; }

		/// <summary>
		/// 進化素材の種別2
		/// 種別が増えたため、APP側で新しい区分を作成した。
		/// </summary>
		public string TypeStr { get; private set; }

		/// <summary>
		/// 進化素材のID
		/// </summary>
		public string Id { get; private set; }

		/// <summary>
		/// 表示順
		/// </summary>
		public int Order { get; private set; }

		/// <summary>
		/// 所持数
		/// </summary>
		public int Count { get; set; }

		/// <summary>
		/// 商品を購入した際の増加数
		/// </summary>
		public ImmutableBeforeAfterModel<int> RewardCount { get; private set; }

		/// <summary>
		/// 素材単一ひ売却価格
		/// </summary>
		public int SalePrice { get; private set; }

		/// <summary>
		/// レアリティ
		/// </summary>
		public int Rarity { get; private set; }

		/// <summary>
		/// 特別な商品か？
		/// 特別な商品は表示抑制の対象外
		/// </summary>
		public bool IsSpecial { get; private set; }

		/// <summary>
		/// 商品種別を取得します。
		/// </summary>
		/// <returns>商品種別</returns>
		public override ShopItemType GetItemType()
		{
			return ShopItemType.EVOITEM;
		}

		/// <summary>
		/// 指定した時間がこのモデルの販売中か？
		/// </summary>
		/// <param name="now"></param>
		/// <returns></returns>
		public bool IsInSession(double now)
		{
			return DateTimeUtils.IsDuration(now, FromTime, ToTime);
		}

		private void Parse(JSONNode node)
		{
			Type = ParseEnum(node, "type", EvolutionItemType.OTHER);
			// TypeStr keeps the raw "type" string, so types outside the enum can still be looked
			// up and ordered.
			TypeStr = ParseJSONValue(node, "type", string.Empty);
			Id = ParseJSONValue(node, "evoitem_id", string.Empty);
			Name = ParseJSONValue(node, "evoitem_name", string.Empty);
			Count = ParseJSONValue(node, "count", 0);
			Rarity = ParseJSONValue(node, "rarity", 0);
			SalePrice = ParseJSONValue(node, "sale_price", 0);
			// Special exactly when Type is OTHER, the value also given to ParseEnum as its
			// fallback.
			IsSpecial = Type == EvolutionItemType.OTHER;
			// RewardCount stays null unless "count_before" is present.
			if (ValidateJSONValue(node, "count_before"))
			{
				RewardCount = new ImmutableBeforeAfterModel<int>(node, "count", 0);
			}
			// These times are set before ParseShopItem, which overwrites them only when goods_id
			// is nonzero; with goods_id 0 the item keeps this period for IsInSession.
			FromTime = ParseJSONValue(node, "from_time", 0.0);
			ToTime = ParseJSONValue(node, "to_time", -1.0);
			ParseShopItem(node);
		}
	}
}
