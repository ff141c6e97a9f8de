/*
 * Reads one menu banner's settings from a JSON node, defaulting missing keys to empty strings or
 * zero, and converts the day threshold to milliseconds while parsing.
 */
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	/// <summary>
	/// メニューに表示するバナーの設定
	/// </summary>
	public class ImmutableMenuTopBannerModel : AppModel {

		public ImmutableMenuTopBannerModel(JSONNode node) {
			Parse(node);
		}

		/// <summary>
		/// バナー表示を始めるまでの日数経過
		/// </summary>
		public double DayThreshold { get; private set; }

		/// <summary>
		/// 画像のURL
		/// </summary>
		public string ImageUrl { get; private set; }

		/// <summary>
		/// リンク先
		/// </summary>
		public string Link { get; private set; }

		/// <summary>
		/// 内部管理用のタイトル
		/// </summary>
		public string Title { get; private set; }

		/// <summary>パフォーマンス測定等に使用するため、UIで利用しないこと</summary>
		public float Width { get; private set; }

		/// <summary>パフォーマンス測定等に使用するため、UIで利用しないこと</summary>
		public float Height { get; private set; }

		private void Parse(JSONNode node) {
			// Multiplying by 86,400,000 lets the threshold be added directly to millisecond
			// timestamps such as joinTime in GetCurrentBanner; for example, 3 days becomes
			// 259,200,000, and a missing key gives 0, which shows immediately.
			DayThreshold = ParseJSONValue<double>(node, "day_threshold", 0) * 24 * 60 * 60 * 1000; // 日数をミリ秒に変換
			ImageUrl = ParseJSONValue<string>(node, "image_url", string.Empty);
			Link = ParseJSONValue<string>(node, "link", string.Empty);
			Title = ParseJSONValue<string>(node, "title", string.Empty);
			Width = ParseJSONValue<float>(node, "width", 0);
			Height = ParseJSONValue<float>(node, "height", 0);
		}
	}
}
