/*
 * A gift box button that invokes the supplied callback when pressed. It shows a count badge plus a
 * NEW icon, both driven by the top gift box info passed to Update. The badge is created once in
 * the constructor, while the icon is added or removed on each Update.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.text;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class GiftBoxButton : AppDisplayObjectContainer
	{
		private Action mSelectCallback;

		private UIShiftDownButton mButton;
		private NewIcon mNewIcon_mc;
		private BadgeNumberView mBadge_mc;

		public GiftBoxButton(Action selectCallback)
		{
			mSelectCallback = selectCallback;

			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			if (mButton != null)
			{
				mButton.Destroy();
				mButton = null;
			}
			RemoveBadge();
			RemoveNewIcon();

			base.Destroy();
		}

		public void Update(ImmutableTopGiftBoxInfoModel info)
		{
			if (info.IsNew)
			{
				AddNewIcon();
			}
			else
			{
				RemoveNewIcon();
			}
			mBadge_mc.Update(info.Badge);
			// Shifts the badge right by half its width so that a wider count grows rightward from
			// x 122. A 40-wide badge lands at 142.
			mBadge_mc.x = 122 + mBadge_mc.width * 0.5f; // 三桁対応
		}

		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "GiftBoxButton_S"));
			InitButton();
			AddBadge();
		}

		private void InitButton()
		{
			mButton = new UIShiftDownButton(mAsset_mc, (sender) =>
			{
				mSelectCallback();
			});
		}

		private void AddNewIcon()
		{
			// This guard keeps repeated Updates with IsNew set from stacking icons.
			if (mNewIcon_mc != null)
			{
				return;
			}
			mNewIcon_mc = new NewIcon(NewIconType.TAB, true);
			mAsset_mc.addChild(mNewIcon_mc);
			mNewIcon_mc.y = 13;
			// Right-aligns the icon 20 inside the asset's right edge.
			mNewIcon_mc.x = mAsset_mc.width - mNewIcon_mc.width - 20;
		}
		private void RemoveNewIcon()
		{
			if (mNewIcon_mc != null)
			{
				mNewIcon_mc.Destroy();
				mAsset_mc.removeChild(mNewIcon_mc);
				mNewIcon_mc = null;
			}
		}

		private void AddBadge()
		{
			mBadge_mc = new BadgeNumberView();
			mBadge_mc.x = 122; // 三桁対応
			mBadge_mc.y = 24;
			mAsset_mc.addChild(mBadge_mc);
		}
		private void RemoveBadge()
		{
			if (mBadge_mc == null)
			{
				return;
			}
			mBadge_mc.Destroy();
			mAsset_mc.removeChild(mBadge_mc);
			mBadge_mc = null;
		}
	}
}
