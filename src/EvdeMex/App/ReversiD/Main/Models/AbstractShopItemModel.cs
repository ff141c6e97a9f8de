using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Utils;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// Shared shop fields: normal price and period, remaining stock and a list of sale periods.
	/// mSaleInfo is the sale that applied when it was last captured.
	/// </summary>
	public abstract class AbstractShopItemModel : AppModel, IShopItem
	{
		private List<ShopSaleModel> mSaleList = new List<ShopSaleModel>();

		private ShopSaleModel mSaleInfo;

		/// <summary>
		/// 商品種別を取得します。
		/// </summary>
		/// <returns>商品種別</returns>
		public abstract ShopItemType GetItemType();

		protected AbstractShopItemModel()
		{
		}

		/// <summary>
		/// 商品名
		/// </summary>
		public string Name { get; protected set; }

		/// <summary>
		/// 購入のために使います。
		/// 通常の商品と特別な商品や、限定ガチャ、トレジャーガチャには存在しないかもしれないです。
		/// 存在しない場合は（goods_count: 0）
		/// </summary>
		public int GoodsId { get; private set; }

		/// <summary>
		/// 通常価格
		/// </summary>
		public int Price { get; private set; }

		/// <summary>
		/// 表示開始日時
		/// </summary>
		public double FromTime { get; protected set; }

		/// <summary>
		/// 商品取り下げ日時
		/// </summary>
		public double ToTime { get; protected set; }

		/// <summary>
		/// 残属性管理数
		/// -1 の場合、無制限に注文可能
		/// </summary>
		public int RemainCount { get; protected set; }

		/// <summary>
		/// 提供通知フラグ
		/// </summary>
		public bool NotificationEnabled { get; protected set; }

		/// <summary>
		/// 考慮している職業に必要なポイント。
		/// 例えば階級 4 であれば 0 の場合、計算対象の階級 4 のレベルは 0 になる。
		/// </summary>
		public int NeedClassPoint { get; protected set; }

		/// <summary>
		/// 考慮している職業
		/// </summary>
		public ClassMatchId NeedClassId { get; protected set; }

		/// <summary>
		/// 考慮している職業の名前
		/// </summary>
		public string NeedClassName { get; protected set; }

		/// <summary>
		/// 職業による制限があるかどうか
		/// </summary>
		public bool ExistClassRestricted
		{
			// ALL and BR_3 both count as no class restriction, as does no class given (goods that
			// carry none, e.g. evolution items).
			get { return NeedClassId != ClassMatchId.UNKNOWN && NeedClassId != ClassMatchId.ALL && NeedClassId != ClassMatchId.BR_3; }
		}

		/// <summary>
		/// 販売中なら販売中のIDを、なければ通常時のIDを取得します。
		/// </summary>
		public int CurrentGoodsId
		{
			// While a sale was captured, its id, price and end time replace the normal ones in
			// these Current properties.
			get { return mSaleInfo != null ? mSaleInfo.GoodsId : GoodsId; }
		}

		/// <summary>
		/// 販売中なら販売中の価格を、なければ通常時の価格を取得します。
		/// </summary>
		public int CurrentPrice
		{
			get { return mSaleInfo != null ? mSaleInfo.SalePrice : Price; }
		}

		/// <summary>
		/// 販売中なら販売終了時刻を、なければ通常時の終了時刻を取得します。
		/// </summary>
		public double CurrentToTime
		{
			get { return mSaleInfo != null ? mSaleInfo.ToTime : ToTime; }
		}

		/// <summary>
		/// 販売状態だったが、現在は販売期間外かどうかを取得します。
		/// </summary>
		public bool IsSaleCloseFromOpenState
		{
			// True when a captured sale has ended. Call UpdateSaleInfo to drop or replace it.
			get { return mSaleInfo != null && CheckIsSale(APIClock.Instance.Now, mSaleInfo) == false; }
		}

		/// <summary>
		/// 販売状態ではなかったが、現在は販売中かどうかを取得します。
		/// </summary>
		public bool IsSaleOpenFromCloseState
		{
			// True when no sale was captured but one is running now.
			get { return mSaleInfo == null && IsSaleNow; }
		}

		/// <summary>
		/// 販売状態があるかどうかを取得します。
		/// </summary>
		public bool IsSaleState
		{
			get { return mSaleInfo != null; }
		}

		/// <summary>
		/// 販売中かどうか。
		/// </summary>
		public bool IsSaleNow
		{
			// Checks the sale list against the clock on every read, unlike IsSaleState.
			get { return GetLatestSaleModel() != null; }
		}

		public bool Purchasable(double unixtime)
		{
			// Needs a goods id, a period containing unixtime and stock left. RemainCount -1 means
			// unlimited, so it passes.
			return GoodsId > 0 && DateTimeUtils.IsDuration(unixtime, FromTime, ToTime) && RemainCount != 0;
		}

		public virtual void Purchased()
		{
			DecreaseRemainCount();
		}

		/// <summary>
		/// Takes the first sale in server order whose period contains the current clock, or null.
		/// </summary>
		public void UpdateSaleInfo()
		{
			mSaleInfo = GetLatestSaleModel();
		}

		/// <summary>
		/// 残数を管理している値を1つ減らします。
		/// -1（無制限）の場合は減らしません。
		/// </summary>
		protected int DecreaseRemainCount()
		{
			// -1 means unlimited and is never decreased. Other values count down and can reach 0,
			// which makes the item not purchasable.
			return RemainCount == -1 ? RemainCount : --RemainCount;
		}

		protected void ParseShopItem(JSONNode node)
		{
			GoodsId = ParseJSONValue(node, "goods_id", 0);
			// Without a goods id the item cannot be bought. Period, price and stock are left unset
			// and the sale list stays empty.
			if (GoodsId == 0)
			{
				return;
			}
			FromTime = ParseJSONValue(node, "from_time", 0.0);
			ToTime = ParseJSONValue(node, "to_time", -1.0);
			Price = ParseJSONValue(node, "price", 0);
			// Default -1: unlimited stock.
			RemainCount = ParseJSONValue(node, "remain_count", -1);
			NotificationEnabled = ParseJSONValue(node, "notification", false);

			mSaleList = new List<ShopSaleModel>();
			if (ValidateJSONValue(node, "sale"))
			{
				var arrayNode = node["sale"].AsArray;
				int size = arrayNode.Count;

				for (int i = 0; i < size; i++)
				{
					var saleModel = new ShopSaleModel(arrayNode[i]);
					mSaleList.Add(saleModel);

					// Only the first running sale is captured. Later matches stay in the list for
					// GetLatestSaleModel.
					if (mSaleInfo == null && CheckIsSale(APIClock.Instance.Now, saleModel))
					{
						mSaleInfo = saleModel;
					}
				}
			}
		}

		private bool CheckIsSale(double time, ShopSaleModel saleModel)
		{
			return DateTimeUtils.IsDuration(time, saleModel.FromTime, saleModel.ToTime);
		}

		/// <summary>
		/// Despite its name, this returns the first sale in list order that is running now, not the
		/// newest one.
		/// </summary>
		private ShopSaleModel GetLatestSaleModel()
		{
			int size = mSaleList.Count;
			for (int i = 0; i < size; i++)
			{
				if (CheckIsSale(APIClock.Instance.Now, mSaleList[i]))
				{
					return mSaleList[i];
				}
			}

			return null;
		}
	}
}
