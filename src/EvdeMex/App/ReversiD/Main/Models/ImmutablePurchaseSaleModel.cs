/*
 * One sale entry parsed from JSON. It holds the product id, the sale window, remaining count, type
 * and display text, and decides whether the sale can be bought right now.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutablePurchaseSaleModel : AppModel, IPurchaseSale
	{
		public ImmutablePurchaseSaleModel(JSONNode node)
		{
			Parse(node);
		}

		/// <summary>
		/// Declared with new, so it hides any Id on the base type. Callers see this int only
		/// through this type.
		/// </summary>
		public new int Id { get; private set; }
		public double FromTime { get; private set; }
		public double ToTime { get; private set; }
		public int SaleTimes { get; private set; }
		public int SaleRemainTimes { get; private set; }
		public SakashoProductType Type { get; private set; }
		public string URL { get; private set; }
		public string Description { get; private set; }

		public string ProductName { get; private set; }
		public int Label { get; private set; }
		public string AssetBundleName { get; private set; }

    public string Title { get; private set; }

		/// <summary>
		/// Both conditions are needed. The API clock must place now inside FromTime..ToTime, and at
		/// least one sale must remain, so a remaining count of 0 blocks purchase even inside the
		/// window.
		/// </summary>
		public bool IsPurchasableNow()
		{
			return APIClock.Instance.IsInSession(FromTime, ToTime) && SaleRemainTimes > 0;
		}

		private void Parse(JSONNode node)
		{
			Id = ParseJSONValue<int>(node, "product_id", 0);
			FromTime = ParseJSONValue<double>(node, "from_time", 0);
			ToTime = ParseJSONValue<double>(node, "to_time", -1);
			SaleTimes = ParseJSONValue<int>(node, "sale_times", 0);
			SaleRemainTimes = ParseJSONValue<int>(node, "remain_times", 0);
			Type = ParseEnum(node, "type", SakashoProductType.UNKNOWN);
			URL = ParseJSONValue<string>(node, "url", string.Empty);
			Description = ParseJSONValue<string>(node, "desc", string.Empty);

			// Uses " - " as a visible placeholder when the product name is missing.
			ProductName = ParseJSONValue<string>(node, "product_name", " - ");
			Label = ParseJSONValue<int>(node, "label", 0);
			AssetBundleName = ParseJSONValue<string>(node, "assetbundle", string.Empty);
			// Title falls back to ProductName, so ProductName must be parsed first. Moving this
			// line above it would change the fallback.
			Title = ParseJSONValue<string>(node, "title", ProductName);
		}
	}
}
