/*
 * Holds the menu banners parsed from a JSON node plus an optional legacy banner, and picks the
 * banner to show from the time elapsed since joining.
 */
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// 全てのバナー一覧
	/// </summary>
	public class ImmutableMenuTopBannerListModel : AppModel {

		private List<ImmutableMenuTopBannerModel> mList = new List<ImmutableMenuTopBannerModel>();
		private ImmutableMenuTopBannerModel mRegacyBanner;

		public ImmutableMenuTopBannerListModel(JSONNode node) {
			Parse(node);
		}

		/// <summary>
		/// 経過日時から現在表示すべきバナーを取得する
		/// </summary>
		/// <returns>表示すべきバナー。該当するものがなければ旧形式のバナー</returns>
		public ImmutableMenuTopBannerModel GetCurrentBanner(double joinTime, double now) {
			// Sorts thresholds from largest down and takes the first one already strictly passed;
			// with thresholds of 0, 3 and 7 days and 5 days elapsed, it picks the 3-day banner.
			var condBanner = mList.OrderByDescending(bnr => bnr.DayThreshold).FirstOrDefault(bnr => now > joinTime + bnr.DayThreshold);
			if (condBanner == null) {
				// The fallback legacy banner is null when menuTopBanner was absent.
				condBanner = mRegacyBanner; 
			}
			return condBanner;
		}

		private void Parse(JSONNode node) {
			if (node["menuTopBanner"] != null) {
				mRegacyBanner = new ImmutableMenuTopBannerModel(node["menuTopBanner"]);
			}

			foreach (JSONNode each in node["menu_banner"].AsArray) {
				ImmutableMenuTopBannerModel bannerModel = new ImmutableMenuTopBannerModel(each);
				mList.Add(bannerModel);
			}
		}
	}
}
