/*
 * Parses a home-screen banner: its type, display window and image URL. It then fills the
 * transition type, content URL and asset names according to the type. Gacha and cup banners use an
 * in-app transition; training-match-incentive banners take both URLs from static data and open a
 * web view; notice banners read both values from the node.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public class TopBannerModel : AppModel, ITopBanner
	{
		public TopBannerModel(JSONNode node)
		{
			Parse(node);
		}

		public TopBannerType Type { get; private set; }

		public string BannerUrl { get; private set; }

		public string BannerBundleName { get; private set; }

		public string BannerAssetName { get; private set; }

		public TopBannerTransitionType TransitionType { get; private set; }

		public string ContentUrl { get; private set; }

		private double FromTime;
		private double ToTime;

		/// <summary>
		/// A to_time of 0 means the window has no end. Both bounds are inclusive: with from 100 and
		/// to 200, a now of 200 is in session; with from 100 and to 0, a now of 500 is too.
		/// </summary>
		public bool IsInSession(double now)
		{
			bool inSession = false;

			if (ToTime == 0) {
				inSession = FromTime <= now;
			} else {
				inSession = FromTime <= now && ToTime >= now;
			}

			return inSession;
		}

		private void Parse(JSONNode node)
		{
			Type = ParseEnum(node["type"], TopBannerType.UNKNOWN);
			FromTime = ParseJSONValue(node, "from_time", 0d);
			ToTime = ParseJSONValue(node, "to_time", 0d);
			// Read for every type; the training-match case then replaces it.
			BannerUrl = ParseJSONValue(node, "banner_url", null);

			switch (Type)
			{
				case TopBannerType.GACHA:
					ParseGacha(node);
					break;
				case TopBannerType.TRAINING_MATCH_INCENTIVE:
					ParseTrainingMatchIncentive(node);
					break;
				case TopBannerType.NOTICE:
					ParseNotice(node);
					break;
				case TopBannerType.CUP:
					ParseCup(node);
					break;
				// Other types leave TransitionType, ContentUrl and the asset names at their
				// defaults.
				default:
					break;
			}
		}

		private void ParseGacha(JSONNode node)
		{
			TransitionType = TopBannerTransitionType.TRANSITION;
		}

		private void ParseTrainingMatchIncentive(JSONNode node)
		{
			BannerUrl = StaticData.Instance.TrainingMatchIncentiveHomeBannerURL;

			ContentUrl = StaticData.Instance.TrainingMatchIncentiveURL;
			TransitionType = TopBannerTransitionType.WEBVIEW;
		}

		private void ParseNotice(JSONNode node)
		{
			TransitionType = ParseEnum(node["content"], TopBannerTransitionType.NONE);
			ContentUrl = ParseJSONValue(node,"url", null);
		}

		private void ParseCup(JSONNode node)
		{
			var battleArea = BattleAreaModel.Create(node);
			// For example, an area id "cup01" gives the asset "cup01_home" and the bundle
			// "eventbanner/cup01_home". ContentUrl holds the area id rather than a URL.
			BannerAssetName = battleArea.Id + "_home";
			BannerBundleName = "eventbanner/" + BannerAssetName;
			TransitionType = TopBannerTransitionType.TRANSITION;
			ContentUrl = battleArea.Id;
		}
	}
}
