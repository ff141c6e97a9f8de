/*
 * Holds a player's purchase age bracket and monthly spending figures read from a JSON node, and
 * turns them into display text and a purchase verdict. The constructor fills the parsed properties
 * once through Parse. GetAgeZoneTitle and GetAgeZoneDescription map the bracket to fixed Japanese
 * strings. ValidatePurchase combines the bracket with the month's running total and limit to pick
 * a PurchaseDisableReason.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	/// <summary>
	/// 購入可能年齢帯モデルクラス
	/// 
	/// 状態: 確定
	/// </summary>
	public class ImmutablePurchaseAgeRangeModel : AppModel
	{
		/// <summary>
		/// Set only by Parse. When age_range fails ValidateJSONValue it becomes NOT_REGISTERED, so
		/// UNKNOWN comes only from a value actually present in the JSON.
		/// </summary>
		public PurchaseAgeZone AgeZone { get; private set; }
		public double ToTime { get; private set; }
		public int MonthlyAmount { get; protected set; }
		/// <summary>
		/// Parsed from monthly_amount_limit, with 0 used when the key is missing.
		/// </summary>
		public int MonthlyAmountLimit { get; private set; }
		public bool IsUnlimited { get; private set; }

		/// <summary>
		/// 月額月額を表示するか
		/// <see cref="MonthlyAmountLimitDisplayRequired"/>
		/// </summary>
		public bool MonthlyAmountLimitDisplayRequired
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 利用可能額
		/// <see cref="UsableAmount"/>
		/// </summary>
		public int UsableAmount
		{
			get
			{
				return int.MaxValue; // ダミー
			}
		}

		/// <summary>
		/// Ages the zone completed.
		/// <see cref="IsSetAgeZoneCompleted"/>
		/// </summary>
		/// <value><c>true</c> if is set age zone completed; otherwise, <c>false</c>.</value>
		public bool IsSetAgeZoneCompleted
		{
			get
			{
				// True for UNKNOWN, RANGE_2 and RANGE_3; NOT_REGISTERED and RANGE_1 report false.
				return (AgeZone == PurchaseAgeZone.UNKNOWN || AgeZone == PurchaseAgeZone.RANGE_2 || AgeZone == PurchaseAgeZone.RANGE_3);
			}
		}

		public ImmutablePurchaseAgeRangeModel(JSONNode node)
		{
			this.Parse(node);
		}

		/// <summary>
		/// 年齢帯のタイトルを取得する
		/// </summary>
		/// <returns>年齢帯のタイトル</returns>
		public string GetAgeZoneTitle()
		{
			switch (this.AgeZone)
			{
				// UNKNOWN and NOT_REGISTERED share the same not-set title, and any value outside
				// the listed members falls to the invalid-setting text.
				case PurchaseAgeZone.UNKNOWN:
				case PurchaseAgeZone.NOT_REGISTERED:
					return "年齢設定 未設定";
				case PurchaseAgeZone.RANGE_1:
					return "15歳以下のお客様";
				case PurchaseAgeZone.RANGE_2:
					return "16歳以上19歳以下のお客様";
				case PurchaseAgeZone.RANGE_3:
					return "20歳以上のお客様";
				default:
					return "年齢設定 不正";
			}
		}

		/// <summary>
		/// 年齢帯の説明を取得する
		/// </summary>
		/// <returns>年齢帯の説明</returns>
		public string GetAgeZoneDescription()
		{
			switch (this.AgeZone)
			{
				case PurchaseAgeZone.UNKNOWN:
				case PurchaseAgeZone.NOT_REGISTERED:
					return "年齢設定が未設定です。";
				case PurchaseAgeZone.RANGE_1:
					// The limit is concatenated as a plain integer, so a limit of 5000 reads as
					// 5000 yen in the sentence.
					return "15歳以下のお客様の有料コンテンツの購入は月額" + this.MonthlyAmountLimit + "円までとなっています。";
				case PurchaseAgeZone.RANGE_2:
					return "16歳以上19歳以下のお客様の有料コンテンツの購入は月額" + this.MonthlyAmountLimit + "円までとなっています。";
				case PurchaseAgeZone.RANGE_3:
					return "20歳以上のお客様は、月額制限はありません。";
				default:
					return "年齢設定の値が不正です。";
			}
		}

		/// <summary>
		/// 指定の金額の商品を購入できるか
		/// </summary>
		/// <param name="targetPrice">金額（円）</param>
		/// <returns>購入可否</returns>
		public bool IsSelectable(int targetPrice)
		{
			return true; // ダミー
		}

		/// <summary>
		/// 指定の金額を、月間購入額に加算できるか
		/// </summary>
		/// <param name="targetPrice">金額（円）</param>
		/// <returns>加算可否</returns>
		public bool IsSetAgeRequired(int targetPrice)
		{
			return false; // ダミー
		}

		/// <summary>
		/// 指定の金額を、購入可能か
		/// </summary>
		/// <param name="targetPrice">金額（円）</param>
		/// <returns>購入可否</returns>
		public PurchaseDisableReason ValidatePurchase(int targetPrice)
		{
			if (this.IsSetAgeRequired(targetPrice))
			{
				return PurchaseDisableReason.NOT_REGISTERED_AGE_ZONE;
			}

			// Adds the price to what has already been spent this month; the bracket decides
			// whether this sum is checked at all.
			int result_amount = this.MonthlyAmount + targetPrice;
			switch (this.AgeZone)
			{
				case PurchaseAgeZone.NOT_REGISTERED:
					if (this.IsSetAgeRequired(targetPrice))
					{
						return PurchaseDisableReason.NOT_REGISTERED_AGE_ZONE;
					}
					else
					{
						return PurchaseDisableReason.OK;
					}
				case PurchaseAgeZone.RANGE_1:
				case PurchaseAgeZone.RANGE_2:
					// Reaching the limit exactly is allowed. With 4000 spent, a 5000 limit and a
					// 1000 price, the sum is 5000, which is not greater, so the result is OK. A
					// 1200 price gives 5200 and OVER_LIMIT_OF_MONTHLY_AMOUNT.
					return (result_amount > this.MonthlyAmountLimit) ? PurchaseDisableReason.OVER_LIMIT_OF_MONTHLY_AMOUNT : PurchaseDisableReason.OK;
				case PurchaseAgeZone.RANGE_3:
					return PurchaseDisableReason.OK; //制限なし
				default:
					// UNKNOWN and any unlisted value end here as INVALID_AGE_ZONE.
					return PurchaseDisableReason.INVALID_AGE_ZONE;
			}
		}

		protected void Parse(JSONNode node)
		{
			// Only a key that passes ValidateJSONValue is cast to the enum; otherwise the bracket
			// is set to NOT_REGISTERED without reading the value.
			if (AppModel.ValidateJSONValue(node, "age_range"))
			{
				this.AgeZone = (PurchaseAgeZone)node["age_range"].AsInt;
			}
			else
			{
				this.AgeZone = PurchaseAgeZone.NOT_REGISTERED;
			}

			this.MonthlyAmount = ParseJSONValue(node, "monthly_amount", 0);
			this.MonthlyAmountLimit = ParseJSONValue(node, "monthly_amount_limit", 0);

			// A limit of 0, including one from a missing key, marks the bracket as unlimited.
			this.IsUnlimited = (this.MonthlyAmountLimit == 0);
			this.ToTime = ParseJSONValue(node, "to_time", 0.0d);
		}
	}
}
