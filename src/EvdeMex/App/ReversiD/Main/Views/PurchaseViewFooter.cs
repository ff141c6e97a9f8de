/*
 * Builds the footer of the purchase screen from the "PurchaseViewFooter" clip, with a close button
 * and, when the age range requires it, a gold text showing the usable amount up to a date.
 * ActualHeight and ShadowHeight report its scaled size, and the product list uses them to size its
 * table area. Layout pins the footer to the bottom of the stage after fitting it to the stage
 * width.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;
using System;
using pumpkin.swf;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using pumpkin.text;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class PurchaseViewFooter : AppDisplayObjectContainer
	{
		/// <summary>
		/// ActualHeight picks one of these two heights from MonthlyAmountLimitDisplayRequired.
		/// </summary>
		public const float PSD_LIMITED_FOOTER_HEIGHT = 423f; // 閲覧年齢確認メッセージあり
		public const float PSD_UNLIMITED_FOOTER_HEIGHT = 365f; // 閲覧年齢確認メッセージなし
		
		private Action<int> mDetailButtonCallback;
		private Action mCloseCallback;
		private UIShiftDownButton mLawButton_1;
		private UIShiftDownButton mLawButton_2;
		private UIShiftDownButton mCloseButton;
		private UnityTTFBitmapTextField mLimited_txt;
    private ImmutablePurchaseAgeRangeModel mAgeRange;
		
		public PurchaseViewFooter(
      ImmutablePurchaseAgeRangeModel ageRange,
      Action<int> detailButtonCallback,
      Action closeCallback)
		{
			this.mAgeRange = ageRange;
			this.mCloseCallback = closeCallback;
			this.mDetailButtonCallback = detailButtonCallback;
			
			AddChildren();
			Layout();
		}
		
		public float ActualHeight
		{
			get
			{
				float value = mAgeRange.MonthlyAmountLimitDisplayRequired ? PurchaseViewFooter.PSD_LIMITED_FOOTER_HEIGHT : PurchaseViewFooter.PSD_UNLIMITED_FOOTER_HEIGHT;
				// For example, with the limit message shown and a scaleY of 0.5, the height is
				// 211.5.
				return value * mAsset_mc.scaleY;
			}
		}
		
		public float ShadowHeight
		{
			get
			{
				// The 32-unit shadow is scaled by scaleX, unlike ActualHeight, which uses scaleY.
				return 32 * mAsset_mc.scaleX;
			}
		}
		
		public override void Destroy()
		{
			mCloseButton.Destroy();
			
			base.Destroy();
		}
		
		public void Update()
    {
			if (mAgeRange == null)
			{
				return;
			}
      // Only the limit text is refreshed; SetLimitedText returns early if that field was never
      // created.
      if (mAgeRange.MonthlyAmountLimitDisplayRequired)
      {
        SetLimitedText();
      }
    }
		
		protected override void Layout()
		{
			base.Layout();
			
			LayoutUtils.FitToStageWidth(mAsset_mc);
			// After fitting to the stage width, the footer's bottom edge is placed on the stage's
			// bottom edge.
			mAsset_mc.y = LayoutUtils.STAGE_H - mAsset_mc.height;
			if (!mAgeRange.MonthlyAmountLimitDisplayRequired)
			{
				var bg = AsMovieClip(mAsset_mc, "base_mc");
				// Without the limit message, the background clip is moved down to y 58.
				bg.y = 58;
			}
		}
		
		//------------------------------------------------------------------------------------------
		//MARK: Parts
		//------------------------------------------------------------------------------------------
		private void AddChildren()
		{
			var mc = LinkageSWF.CreateMovieClip(LinkageSWF.PURCHASE, "PurchaseViewFooter");
			for (int i = 0; i < mc.numChildren;++i)
			{
				if (mc.getChildAt(i).name == "detail_1_btn" || mc.getChildAt(i).name == "detail_2_btn")
				{
					mc.removeChildAt(i);
					// Removing a child shifts the later children down one slot, so i is stepped
					// back and the child that moved into slot i is checked next.
					--i;
				}
			}
			AddAsset(mc);
			AddButtons();
			AddLimitText();
		}
		
		private void AddButtons()
		{
			var mc = AsMovieClip(mAsset_mc, "close_btn");
			mCloseButton = new UIShiftDownButton(mc, (sender) => { mCloseCallback(); }, null);
			mCloseButton.SeClickEnabled = "sfx_sys004";
		}
		
		private void AddLimitText()
		{
			if (mAgeRange.MonthlyAmountLimitDisplayRequired)
			{
				TextFormat fmt = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_GOLD, 38, TextFieldAlign.CENTER, false, 1.2f);
				mLimited_txt = ReversidText.CreateField(fmt);
				mAsset_mc.addChild(mLimited_txt);
				mLimited_txt.width = 920;
				mLimited_txt.x = 50;
				mLimited_txt.y = 30;
				
				SetLimitedText();
			}
		}
    
    private void SetLimitedText()
    {
    	if (mLimited_txt == null)
			{
				return;
			}
      // The date comes from ToTime as a Unix time, formatted as "yyyy/MM/dd".
      var date = DateTimeUtils.FormatFromUnixTime(mAgeRange.ToTime, true, "yyyy/MM/dd");
      mLimited_txt.text = date + "截止前剩餘可利用金額為 " + mAgeRange.UsableAmount + "元";
      // Two ranges of characters get separate colours on top of the field's base gold colour.
      mLimited_txt.addCharColor(0, 9, ColorUtils.HexToColor(0xCA8455));
      mLimited_txt.addCharColor(10, 20, ColorUtils.HexToColor(0xE4CFA0));
    }
	}
}
