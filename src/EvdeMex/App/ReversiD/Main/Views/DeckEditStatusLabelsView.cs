/*
 * Draws the deck's total HP, attack and cost as right-aligned bitmap-font numbers on one row at
 * fixed x positions. Update rewrites all three and, when the cost exceeds the cap, splits it into
 * a red total and a cream "/cap" text. ClearAll zeros the totals while keeping the last cap.
 */
using System;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class DeckEditStatusLabelsView : AppDisplayObjectContainer
	{
		/// <summary>
		/// Last cap passed to Update, kept so ClearAll can reset the totals without losing it.
		/// </summary>
		private int mMaxCost;
		private BitmapFontDisplay mTotalHP_txt;
		private BitmapFontDisplay mTotalCost_txt;
		private BitmapFontDisplay mOverCost_txt;
		private BitmapFontDisplay mTotalAtk_txt;
		
		public DeckEditStatusLabelsView()
		{
			//----------------------------------
			// init
			AddChildren();
			Layout();
		}
		
		public override void Destroy()
		{
			//----------------------------------
			// destroy
			base.Destroy();
		}
		
		public void ClearAll()
		{
			Update(0, 0, 0, mMaxCost);
		}
		
		public void Update(int totalHP, int totalCost, int totalAtk, int maxCost)
		{
			mMaxCost = maxCost;
			mTotalHP_txt.String = totalHP + "";
			mTotalAtk_txt.String = totalAtk + "";
			
			// Over-cost only when strictly above the cap; equal to the cap stays in the normal
			// colour. A cap of 0 is a hidden one (DeckView.HideMaxCost): the total alone shows.
			mOverCost_txt.visible = mMaxCost > 0 && totalCost > mMaxCost;
			
			// Over the cap, for example a total of 55 with a cap of 50, the cream label shows
			// "/50" and the red label shows "55", its x set to the cream label's x minus the cream
			// text's width minus 5, so the red number ends just before "/50".
			if (mOverCost_txt.visible) mTotalCost_txt.String = "/" + mMaxCost;
			if (mOverCost_txt.visible) mOverCost_txt.String = totalCost + "";
			if (mOverCost_txt.visible) mOverCost_txt.x = mTotalCost_txt.x - mTotalCost_txt.width - 5;
			// Not over the cap, a total of 40 with a cap of 50 gives "40/50"; with a cap of 0 it
			// is just "40".
			if (!mOverCost_txt.visible) mTotalCost_txt.String = totalCost + (mMaxCost > 0 ? "/" + mMaxCost : "");
		}
		
		private void AddChildren()
		{
			AddAsset(null);
			
			mTotalHP_txt = AddLabel(333);
			mTotalAtk_txt = AddLabel(656);
			mTotalCost_txt = AddLabel(978);
			// Shares the cost label's x; Update moves it left whenever it is shown.
			mOverCost_txt = AddLabel(978, NumberStyle.RED100);
		}
		
		private BitmapFontDisplay AddLabel(float toX, NumberStyle style = NumberStyle.CREAM100)
		{
			var label = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT);
			label.Size = 44;
			label.x = toX;
			label.y = 25;
			mAsset_mc.addChild(label);
			
			return label;
		}
	}
}
