/*
 * Product model whose sale state can be set from a sale entry and counted down locally after a
 * purchase.
 */
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class MutablePurchaseProductModel : ImmutablePurchaseProductModel
	{
		public MutablePurchaseProductModel(JSONNode node)
			:
			base(node)
		{
		}
    public MutablePurchaseProductModel(int rId, string rName,  string rCatchPhrase, int rPrice, string rDescription, int rLabel)
      :
      base(rId, rName, rCatchPhrase, rPrice, rDescription, rLabel)
    {
    }    
	  /// <summary>
	  /// Changes only this local count. The server value returns when new sale info is applied.
	  /// </summary>
	  public void SyncSalePurchase()
	  {
	    SaleRemainTimes--;
	  }

		/// <summary>
		/// Copies the sale's window, counts, URL and type onto the product and marks it as on sale.
		/// </summary>
		public void SetSaleInfo(ImmutablePurchaseSaleModel sale)
		{
			IsSale = true;
			FromSaleTime = sale.FromTime;
			ToSaleTime = sale.ToTime;
			SaleTimes = sale.SaleTimes;
			SaleRemainTimes = sale.SaleRemainTimes;
			SaleURL = sale.URL;
			SaleType = sale.Type;
			// これをしないと期間制限の説明ではなくセットの説明になるため書き換える
			Description = sale.Description;
		}
	}
}
