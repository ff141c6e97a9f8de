/*
 * Shows an event coin count beside the coin icon, with a detail icon at the right edge and a tap
 * callback. The count is not read from user data; callers set it through UpdateText.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.display;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarRightItemEventCoin : NavigationBarRightItem
	{
		private const float mIconSize = 70f;
		private MovieClip mEventCoinIcon_mc;

		public NavigationBarRightItemEventCoin(string eventCoinId, Action callback)
		{
			AddAsset();
			AddEventCoinIcon(eventCoinId);
			AddBitmapFontDisplay(NumberStyle.WHITEPURPLE100);
			AddInfoIcon();
			AddButton(callback);
		}

		public void UpdateText(long coinCount)
		{
			// The Text setter also reveals the coin icon, which stays hidden until the first call.
			Text = coinCount.ToString();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		protected override float GetTextRightMargin()
		{
			// Moves the right-aligned count 90 to the left, clear of the detail icon at the right
			// edge.
			return 90f;
		}

		private void AddEventCoinIcon(string eventCoinId)
		{
			mEventCoinIcon_mc = IconFactory.EventCoin(eventCoinId, mIconSize, 0f, -5f);
			AddIcon(mEventCoinIcon_mc);
		}

		private void AddInfoIcon()
		{
			MovieClip mInfoIcon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Detail");
			mInfoIcon_mc.x = -(mInfoIcon_mc.width - 16);
			mInfoIcon_mc.y = -20;
			// Added straight to the asset rather than through AddIcon, so its width does not count
			// toward the hit area.
			mAsset_mc.addChild(mInfoIcon_mc);
		}

	}
}
