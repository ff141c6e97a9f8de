/*
 * Deck-rule section of the rule table, built on a caller-supplied clip. It holds a RuleCell for
 * the maximum deck cost, plus two list views fed the same cost-cut list: one from the
 * "cardTypeList_mc" child clip and one from "cardList_mc". Each Update refills all three and
 * restacks the card list under the type list, since the type list's height depends on the data.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Common.Views;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Caches;
	using EvdeMex.App.ReversiD.Main.Models;
	using EvdeMex.App.ReversiD.Views;
	using System.Collections.Generic;
	using pumpkin.display;
	using pumpkin.swf;
	using pumpkin.text;
	using UnityEngine;

	public class RuleTableViewDeckRule : AppDisplayObjectContainer
	{
		private RuleCell mMaxCost_mc;
		private CostCutCardTypeListView mCardTypeList_mc;
		private CostCutCardListView mCardList_mc;

		public RuleTableViewDeckRule(MovieClip asset) : base(asset)
		{
			AddChildren();
		}

		public override void Destroy()
		{
			RemoveMaxCost();
			RemoveCostCutListViews();
			base.Destroy();
		}

		public void Update(int maxDeckCost, List<IDeckCostCut> costCutList)
		{
			DisplayObject icon_mc = null;
			string label = null;
			// A cap of zero or less shows no limit: the cell gets nulls and shows its placeholder.
			// A cap of 40 gives the label "最大cost40".
			if (maxDeckCost > 0)
			{
				icon_mc = SelectMenuIconFactory.CostBy(maxDeckCost);
				label = "最大cost" + maxDeckCost;
			}
			mMaxCost_mc.Update(icon_mc, label);

			mCardTypeList_mc.Update(costCutList);
			mCardList_mc.Update(costCutList);

			// The card list goes directly under the type list, with a 20-pixel gap only when the
			// type list has any height. With the type list at y 100 and 60 high, the card list
			// lands at 180; at height 0 it lands at 100.
			var yMargin = mCardTypeList_mc.height == 0 ? 0 : 20;
			mCardList_mc.y = mCardTypeList_mc.y + mCardTypeList_mc.height + yMargin;
		}

		private void AddChildren()
		{
			AddMaxCost();
			AddCostCutListViews();
		}

		private void AddMaxCost()
		{
			mMaxCost_mc = new RuleCell();
			mMaxCost_mc.x = 7;
			mMaxCost_mc.y = 66;
			mAsset_mc.addChild(mMaxCost_mc);
		}

		private void RemoveMaxCost()
		{
			if (mMaxCost_mc != null)
			{
				mMaxCost_mc.Destroy();
				mAsset_mc.removeChild(mMaxCost_mc);
				mMaxCost_mc = null;
			}
		}

		private void AddCostCutListViews()
		{
			var list_mc = AsMovieClip(mAsset_mc, "cardTypeList_mc");
			mCardTypeList_mc = new CostCutCardTypeListView(list_mc);
			mAsset_mc.addChild(mCardTypeList_mc);

			var card_mc = AsMovieClip(mAsset_mc, "cardList_mc");
			mCardList_mc = new CostCutCardListView(card_mc);
			mAsset_mc.addChild(mCardList_mc);
		}

		private void RemoveCostCutListViews()
		{
			if (mCardTypeList_mc != null)
			{
				mCardTypeList_mc.Destroy();
				mAsset_mc.removeChild(mCardTypeList_mc);
				mCardTypeList_mc = null;
			}

			if (mCardList_mc != null)
			{
				mCardList_mc.Destroy();
				mAsset_mc.removeChild(mCardList_mc);
				mCardList_mc = null;
			}
		}
	}
}
