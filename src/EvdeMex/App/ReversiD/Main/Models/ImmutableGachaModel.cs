/*
 * Describes one gacha as the server sends it: identity, type, banners, end time, price and daily
 * limits. It also holds the free and sale conditions, an optional bingo, and flags for single and
 * multi-draw play. Parse fills every property once from the constructor. Derived members such as
 * IsFreeNow_11, PremiumType and GetRequiredStarPiece combine the parsed values to decide what a
 * draw costs and how it is shown. The static ids mark the first-play gacha, the Lilia gacha, and
 * the old Lilia gachas that list parsing drops.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class ImmutableGachaModel : AppModel
	{
		public const string FIRST_GACHA_ID = "p0000";
		public const string LILIA_GACHA_ID = "p9990";

		public ImmutableGachaModel(JSONNode node)
		{
			Parse(node);
		}

		public static ImmutableGachaModel CreateFirstPlayGacha()
		{
			// The object initializer runs after the constructor, so these values replace whatever
			// Parse set from the null node.
			return new ImmutableGachaModel(null) {
				Id = FIRST_GACHA_ID,
				Type = GachaType.PREMIUM,
				Name = "FirstPlayGacha"
			};
		}

		public string Id { get; protected set; }

		public bool IsLiliaGacha {
			get { return Id == LILIA_GACHA_ID; }
		}

		public bool IsSpecialGacha {
			// True when the id is in either StaticData list, the same lists
			// ImmutableGachaListModel filters on.
			get { return
				StaticData.Instance.CountdownGachaIds.Contains(Id) ||
				StaticData.Instance.MiracleGachaIds.Contains(Id); }
		}

		public GachaType Type { get; protected set; }

		public string Name { get; protected set; }

		public string Description { get; protected set; }

		public double ToTime { get; private set; }

		public bool IsSoonEnd(int minutes)
		{
			if (ToTime < 0)
				return false;
			// Subtracting minutes * 60 * 1000 puts ToTime and APIClock.Instance.Now on a
			// millisecond scale. With minutes 5, 300000 is subtracted, and the result stays true
			// after ToTime itself has passed. A missing to_time leaves -1 and gives false.
			var coinTime = ToTime - minutes * 60 * 1000;
			return coinTime < APIClock.Instance.Now;
		}

		public List<string> BannerURLs { get; protected set; }

		public string DescriptionURL { get; protected set; }

		// 1回のコスト
		public int Price { get; protected set; }

		// 本日（リセット時間でリセットされる）のガチャを行った回数
		public int GachaTodayTimes { get; private set; }

		// 本日のガチャ回数制限
		public int GachaLimitPerDay { get; private set; }

		// 本日のガチャ回数の残り
		public int GachaTodayRestTimes { get { return GachaLimitPerDay - GachaTodayTimes; } }

		// 日替わリセット時間
		public double ResetTime { get; private set; }

		// ガチャリセット時間 文字列
		public string ResetTimeDesc { get; private set; }

		// 指定回数複数回ガチャひける状態か
		public bool AvailableGacha(int time)
		{
			// Example: a limit of 10 with 7 used leaves 3, so 3 draws are allowed and 4 are not.
			// With no limit_per_day both values are 0, and even one draw is refused.
			return GachaTodayRestTimes >= time;
		}

		public bool IsConditionallyFree_11 {
			get;
			private set;
		}

		public int TimeToFree_11 {
			get;
			private set;
		}

		public bool IsFreeNow_11 {
			get {
				// Free either through the time_to_free condition once its value reaches 0, or
				// through a remaining login free count.
				return (IsConditionallyFree_11 && TimeToFree_11 == 0) || LoginFreeCount_11 > 0;
			}
		}

		public bool IsSalePriceNow_1 {
			get {
				// day_sale_price defaults to -1, so a price of 0 still counts as a sale.
				return (DaySalePrice >= 0);
			}
		}

		public int DaySalePrice {
			get;
			private set;
		}

		public ImmutableGachaBingoModel Bingo {
			get;
			private set;
		}

		public bool IsSConfirm {
			get;
			private set;
		}

		public int SaleCount_11 {
			get;
			private set;
		}

		public int SalePrice_11 {
			get;
			private set;
		}

		public bool IsSalePriceNow_11 {
			get {
				return (SalePrice_11 >= 0);
			}
		}

		public bool Disable_1 {
			get;
			private set;
		}

		public int Count_11_OnDisable1 {
			get;
			private set;
		}

		public bool Disable_11 {
			get;
			private set;
		}

		public int Count_1_OnDisable11 {
			get;
			private set;
		}

		public GachaPremiumType PremiumType {
			get {
				if (Type == GachaType.PREMIUM) {
					// A premium gacha with a daily limit is FreePremium; otherwise a day sale
					// makes it PaidPremium, and the rest are OnceFreePremium.
					return GachaLimitPerDay > 0
						? GachaPremiumType.FreePremium
						: IsSalePriceNow_1
							? GachaPremiumType.PaidPremium
							: GachaPremiumType.OnceFreePremium;
				} else {
					return GachaPremiumType.NotPremium;
				}
			}
		}

		public int LoginFreeCount_11 {
			get;
			private set;
		}

		public string EventCoinId {
			get;
			private set;
		}

		// 今回のガチャで紙幣消費量
		public int GetRequiredStarPiece(int times)
		{
			// The free and sale checks here apply only to a count of 10. Example: with Price 300
			// and SalePrice_11 2500, the cost is 0 when free, 2500 on sale, and 3000 otherwise.
			if (times == 10) {
				if (IsFreeNow_11) {
					return 0;
				} else if (IsSalePriceNow_11) {
					return SalePrice_11;
				}
			}
			// Single draws use DaySalePrice when one is set; every other case pays times * Price.
			if (times == 1 && IsSalePriceNow_1) {
				return DaySalePrice;
			}

			return times * Price;
		}

		// 今回のガチャで金消費量
		public int GetRequiredGold(int times)
		{
			// The gold cost ignores every free and sale state.
			return times * Price;
		}

		private void Parse(JSONNode node)
		{
			Id = ParseJSONValue<string>(node, "gacha_id", null);
			Name = ParseJSONValue<string>(node, "gacha_name", string.Empty);
			Description = ParseJSONValue<string>(node, "desc", string.Empty);

			ToTime = ParseJSONValue<double>(node, "to_time", -1);

			//v1.97ガチャ名、バナーと説明文、価格の差し替え
			Type = ParseEnum<GachaType>(node, "type", GachaType.UNKNOWN);
			// Always a list, left empty when banner_url is absent.
			BannerURLs = new List<string>();
			if (ValidateJSONValue(node, "banner_url")) {
				var banners = node["banner_url"].AsArray;
				foreach (JSONNode item in banners) {
					BannerURLs.Add(item.Value);
				}
			}
			DescriptionURL = ParseJSONValue<string>(node, "desc_url", null);
			
			Price = ParseJSONValue<int>(node, "price", 0);
			GachaTodayTimes = ParseJSONValue<int>(node, "today_times", 0);
			GachaLimitPerDay = ParseJSONValue<int>(node, "limit_per_day", 0);
			
			ResetTime = ParseJSONValue<double>(node, "reset_time", -1);
			ResetTimeDesc = ParseJSONValue<string>(node, "reset_time_desc", string.Empty);
			// Wrapping only non-empty text keeps an absent description empty instead of turning it
			// into "()".
			if (ResetTimeDesc != string.Empty) {
				// 表示フォーマットを不変にする
				ResetTimeDesc = "(" + ResetTimeDesc + ")";
			}

			// 項目が onoff のメソッドを定義しないように配慮している
			IsConditionallyFree_11 = ValidateJSONValue(node, "time_to_free");

			TimeToFree_11 = ParseJSONValue<int>(node, "time_to_free", -1);

			DaySalePrice = ParseJSONValue<int>(node, "day_sale_price", -1);

			// Skipped for the null node of CreateFirstPlayGacha, which leaves Bingo null.
			if (node != null) {
				Bingo = ImmutableGachaBingoModel.CreateIfExists(node["bingo"]);
			}

			IsSConfirm = ParseJSONValue<bool>(node, "s_confirm", false);

			//ここから下は11限定機能

			SaleCount_11 = ParseJSONValue<int>(node, "sale_count", -1);

			SalePrice_11 = ParseJSONValue<int>(node, "sale_price", -1);

			Disable_1 = ParseJSONValue<bool>(node, "disable_single", false);

			Count_11_OnDisable1 = ParseJSONValue<int>(node, "eleven_count", -1);

			Disable_11 = ParseJSONValue<bool>(node, "disable_eleven", false);

			Count_1_OnDisable11 = ParseJSONValue<int>(node, "single_count", -1);

			LoginFreeCount_11 = ParseJSONValue<int>(node, "login_eleven_free_count", 0);

			EventCoinId = ParseJSONValue<string>(node, "event_coin_id", null);
		}

		/// <summary>
		/// Gachas with these ids are skipped by ImmutableGachaListModel.Parse.
		/// </summary>
		public static readonly List<string> OLD_LILIA_GACHA_IDS = new List<string>(){ "p9999" };
	}
}
