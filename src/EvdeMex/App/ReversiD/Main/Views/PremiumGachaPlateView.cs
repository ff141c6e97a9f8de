using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.text;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {

	/// <summary>
	/// Plate of a star-piece gacha on the gacha top screen: the banners, the 1-draw and 10-draw
	/// buttons priced in star pieces (at the sale price while there is one, free when the 10-draw
	/// is free now), the open period, the detail button, the time left to the next free 10-draw,
	/// and the bingo banner when the gacha has a bingo.
	/// </summary>
	public class PremiumGachaPlateView : AbstractGachaPlateView {

		protected Action mDetailCallback;
		protected Action mSelectBingoCallback;

		private UIShiftDownButton mDetailButton;
		private UIButton mBingoButton;
		private FreeRestBalloon mFreeRestBalloon;

		public PremiumGachaPlateView(ImmutableGachaModel gacha, Action<int> selectedCallback, Action detailCallback)
			: this(gacha, selectedCallback, detailCallback, null) {
		}

		public PremiumGachaPlateView(ImmutableGachaModel gacha, Action<int> selectedCallback, Action detailCallback, Action selectBingoCallback)
			: base(gacha, selectedCallback) {
			mDetailCallback = detailCallback;
			mSelectBingoCallback = selectBingoCallback;

			AddChildren();
			InitPlate();
		}

		public override void Destroy() {
			if (mDetailButton != null) {
				mDetailButton.Destroy();
				mDetailButton = null;
			}
			if (mBingoButton != null) {
				mBingoButton.Destroy();
				mBingoButton = null;
			}
			if (mFreeRestBalloon != null) {
				mFreeRestBalloon.Destroy();
				mFreeRestBalloon = null;
			}
			mDetailCallback = null;
			mSelectBingoCallback = null;
			base.Destroy();
		}

		/// <summary>
		/// Builds the plate's parts; subclasses with another layout replace it.
		/// </summary>
		protected virtual void InitPlate() {
			InitFooterButtons(NumberStyle.CREAM100, NumberStyle.PINK100);
			AddFooterMessage(ColorUtils.HexToColor(0xF2F2F2));
			InitFooterDetailButton();
			CheckTimeToFree(755, 320);
			AddFreeRestBalloon();
			LoadSlideBanners();
			AddBingoBanner();
		}

		/// <summary>
		/// The 1-draw button (exec_1_btn) and the 10-draw button (exec_10_btn), each priced in
		/// star pieces; a price on sale is shown in the sale style.
		/// </summary>
		protected virtual void InitFooterButtons(NumberStyle priceStyle, NumberStyle salePriceStyle) {
			var button1_mc = AsMovieClip(mFooter_mc, "exec_1_btn");
			button1_mc.visible = !mGacha.Disable_1;
			mButton_1 = InitButtonAt(button1_mc, 1, mGacha.GetRequiredStarPiece(1),
				false, !mGacha.Disable_1 && mGacha.AvailableGacha(1),
				mGacha.IsSalePriceNow_1 ? salePriceStyle : priceStyle);

			var button10_mc = AsMovieClip(mFooter_mc, "exec_10_btn");
			button10_mc.visible = !mGacha.Disable_11;
			bool onSale10 = mGacha.IsFreeNow_11 || mGacha.IsSalePriceNow_11;
			mButton_2 = InitButtonAt(button10_mc, 10, mGacha.GetRequiredStarPiece(10),
				onSale10, !mGacha.Disable_11 && mGacha.AvailableGacha(10),
				onSale10 ? salePriceStyle : priceStyle);
		}

		protected void InitFooterDetailButton() {
			var detail_mc = AsMovieClip(mFooter_mc, "detail_btn");
			mDetailButton = new UIShiftDownButton(detail_mc, sender => {
				if (mDetailCallback != null) {
					mDetailCallback();
				}
			});
		}

		/// <summary>
		/// While the 10-draw is free only after a wait, shows at (x, y) of the footer how long is
		/// left until it is free.
		/// </summary>
		protected void CheckTimeToFree(float x, float y) {
			if (!mGacha.IsConditionallyFree_11 || mGacha.TimeToFree_11 <= 0) {
				return;
			}
			var format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_YELLOW_BASIC, 28, TextFieldAlign.RIGHT, false, 1.2f);
			var time_txt = ReversidText.CreateField(format);
			time_txt.width = 500;
			time_txt.height = 40;
			time_txt.x = x - time_txt.width;
			time_txt.y = y;
			var left = TimeSpan.FromSeconds(mGacha.TimeToFree_11);
			time_txt.text = string.Format("無料まであと{0}時間{1:D2}分", (int)left.TotalHours, left.Minutes);
			mFooter_mc.addChild(time_txt);
		}

		/// <summary>
		/// While logins have left free 10-draws, the balloon over the 10-draw button says how many.
		/// </summary>
		protected void AddFreeRestBalloon() {
			if (mGacha.LoginFreeCount_11 <= 0) {
				return;
			}
			var button10_mc = AsMovieClip(mFooter_mc, "exec_10_btn");
			mFreeRestBalloon = new FreeRestBalloon(mGacha.LoginFreeCount_11);
			mFreeRestBalloon.x = button10_mc.x;
			mFreeRestBalloon.y = button10_mc.y;
			mFooter_mc.addChild(mFreeRestBalloon);
		}

		private void AddBingoBanner() {
			if (mGacha.Bingo == null || mSelectBingoCallback == null) {
				return;
			}
			var bingo_mc = LinkageSWF.CreateMovieClip(LinkageSWF.GACHA_BINGO, "GachaBingoBanner");
			if (bingo_mc == null) {
				return;
			}
			bingo_mc.y = mFooter_mc.y + mFooter_mc.height;
			mContainer_mc.addChild(bingo_mc);
			mBingoButton = new UIButton(bingo_mc, sender => {
				if (mSelectBingoCallback != null) {
					mSelectBingoCallback();
				}
			});
		}
	}
}
