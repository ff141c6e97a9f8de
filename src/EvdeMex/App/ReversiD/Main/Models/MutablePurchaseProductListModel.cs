/*
 * Product list that merges sale information into products. Products with a current sale move to
 * the front, those whose sale has ended or sold out are dropped, and a new sale list is applied
 * after each purchase.
 */
using System.Collections.Generic;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class MutablePurchaseProductListModel : ImmutablePurchaseProductListModel
	{
		public MutablePurchaseProductListModel(JSONArray node, ImmutablePurchaseSaleListModel saleList)
			:
			base(node)
		{
			SetSaleList(saleList);
		}

		public MutablePurchaseProductListModel(int label, ImmutablePurchaseSaleListModel saleList)
			:
			base(label)
		{
			SetSaleList(saleList);
		}

		public void SyncPurchase(int purchasedProductId, ImmutablePurchaseSaleListModel newSaleList)
		{
			// Iterates backwards so that removing an item does not skip the next one.
			for (int i = mList.Count - 1; i >= 0; --i)
			{
				MutablePurchaseProductModel product = mList[i];
				if (product.IsSale)
				{
					// A sale product outside its window is removed whether or not it was the one
					// purchased.
					if (!APIClock.Instance.IsInSession(product.FromSaleTime, product.ToSaleTime))
					{
						// セール期間外
						mList.Remove(product);
					}
					else if (product.Id == purchasedProductId)
					{
						// 購入されたセール
						product.SyncSalePurchase();
						// After the local decrement, a sale with none left is removed from the
						// list.
						if (product.SaleRemainTimes <= 0)
						{
							// セール残りなし
							mList.Remove(product);
						}
					}
				}
			}

			// Applied after the cleanup, so products matching the new sales get fresh sale info
			// and are moved to the front.
			SetSaleList(newSaleList);
		}

		private void SetSaleList(ImmutablePurchaseSaleListModel saleList)
		{
			if (saleList == null)
			{
				return;
			}

			// Walks the sales backwards because each match is inserted at index 0. For example,
			// sales A then B end up ordered A, B at the front.
			for (int i = saleList.Count - 1; i >= 0; --i)
			{
				ImmutablePurchaseSaleModel sale = saleList[i];

				// The list is changed inside this foreach, which is why the loop breaks right
				// after the first match.
				foreach (MutablePurchaseProductModel product in mList)
				{
					if (product.Id == sale.Id)
					{
						// A matching product is always removed. It is put back only if its sale is
						// purchasable now, so a match outside its window drops out of the list.
						mList.Remove(product);

						if (sale.IsPurchasableNow())
						{
							product.SetSaleInfo(sale);
							mList.Insert(0, product);
						}

						break;
					}
				}
			}
		}
	}
}
