/*
 * Holds one sale period of a shop item, read from an entry of a "sale" array;
 * AbstractShopItemModel keeps a list of these and picks the first whose period contains the
 * current clock time.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ShopSaleModel : AppModel
	{
		public ShopSaleModel(JSONNode node = null)
		{
			// With no node, or with goods_id 0, the other fields keep their zero defaults, so
			// price and both times read 0.
			if(node != null)
			{
				Parse(node);
			}
		}

		/// <summary>
		/// 商品ID
		/// </summary>
		public int GoodsId { get; private set; }

		/// <summary>
		/// 販売価格
		/// </summary>
		public int SalePrice { get; private set; }

		/// <summary>
		/// 開始日時
		/// </summary>
		public double FromTime { get; protected set; }

		/// <summary>
		/// 終了日時
		/// </summary>
		public double ToTime { get; protected set; }

		private void Parse(JSONNode node)
		{
			GoodsId = ParseJSONValue(node, "goods_id", 0);
			if(GoodsId == 0)
			{
				return;
			}
			SalePrice = ParseJSONValue(node, "sale_price", 0);
			FromTime = ParseJSONValue(node, "from_time", 0.0);
			ToTime = ParseJSONValue(node, "to_time", -1.0);
		}
	}
}
