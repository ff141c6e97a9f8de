/*
 * Describes a top banner: its type, a URL, bundle and asset names, a transition type and a content
 * URL.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Models
{
	public interface ITopBanner
	{
		TopBannerType Type { get; }
		string BannerUrl { get; }
		string BannerBundleName { get; }
		string BannerAssetName { get; }
		TopBannerTransitionType TransitionType { get; }
		string ContentUrl { get; }
	}
}
