/*
 * Builds the shop header from one SWF clip and wires its two buttons to callbacks that the owner
 * supplies later through SetButtonCallbacks. Taps read the callback fields when they happen, so a
 * tap before the callbacks are set, or after Destroy clears them, does nothing. The card box price
 * is fixed at construction and drawn as "x " followed by the number inside the button's price
 * clip.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// Header of the gacha and shop screens: the button buying star pieces (lit while a star
	/// piece sale is on) and the button widening the card box, with its price in star pieces.
	/// </summary>
	public class StarPieceHeaderView : AppDisplayObjectContainer
	{
		/// <summary>
		/// Height of the header before scaling; BaseHeight multiplies it by scaleY, so at scaleY
		/// 0.5 it reports 75.
		/// </summary>
		private const float PSD_HEIGHT = 150f;

		private int mMaxBoxSlotPrice;
		private Action mPurchaseCallback;
		private Action mMaxBoxSlotCallback;
		private UIShiftDownButton mPurchaseButton;
		private UIShiftDownButton mMaxBoxSlotButton;
		private MovieClip mSale_mc;
		private BitmapFontDisplay mPrice_mc;

		public StarPieceHeaderView(int maxBoxSlotPrice)
		{
			mMaxBoxSlotPrice = maxBoxSlotPrice;
			AddChildren();
			Layout();
		}

		/// <summary>
		/// Height in stage units.
		/// </summary>
		public float BaseHeight
		{
			get { return PSD_HEIGHT * scaleY; }
		}

		public override void Destroy()
		{
			mPurchaseButton.Destroy();
			mMaxBoxSlotButton.Destroy();
			mPrice_mc.Destroy();
			mPurchaseCallback = null;
			mMaxBoxSlotCallback = null;
			base.Destroy();
		}

		public void SetButtonCallbacks(Action purchaseCallback, Action maxBoxSlotCallback)
		{
			mPurchaseCallback = purchaseCallback;
			mMaxBoxSlotCallback = maxBoxSlotCallback;
		}

		public void SetStarPieceSaleEnabled(bool enabled)
		{
			mSale_mc.visible = enabled;
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "StarPieceHeaderView"));

			mPurchaseButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "purchase_btn"), sender => {
				if (mPurchaseCallback != null) {
					mPurchaseCallback();
				}
			});
			mSale_mc = AsMovieClip(mAsset_mc, "sale_mc");
			// The sale mark starts hidden and is shown only by SetStarPieceSaleEnabled(true).
			mSale_mc.visible = false;

			var maxBoxSlot_btn = AsMovieClip(mAsset_mc, "maxBoxSlot_btn");
			mMaxBoxSlotButton = new UIShiftDownButton(maxBoxSlot_btn, sender => {
				if (mMaxBoxSlotCallback != null) {
					mMaxBoxSlotCallback();
				}
			});
			mPrice_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT, 1f);
			mPrice_mc.Size = 36;
			// With a price of 50 this reads "x 50".
			mPrice_mc.String = "x " + mMaxBoxSlotPrice;
			AsMovieClip(maxBoxSlot_btn, "price_mc").addChild(mPrice_mc);
		}
	}
}
