/*
 * Puts a RuleTableView inside a stitched frame sized to fit it. Nothing but the empty asset exists
 * until the first Update. Each Update throws away the previous table and frame and builds both
 * again, because the frame's height is passed in when it is constructed.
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

	public class StitchedFrameRuleTableView : AppDisplayObjectContainer
	{
		private StitchedFrameView mFrame_mc;
		private RuleTableView mRuleTable_mc;

		public StitchedFrameRuleTableView()
		{
			AddChildren();
		}

		public override void Destroy()
		{
			RemoveViews();
			base.Destroy();
		}

		public void Update(bool retryEnabled, int maxDeckCost, List<IDeckCostCut> deckCostCutList)
		{
			RemoveViews();

			mRuleTable_mc = new RuleTableView();
			mAsset_mc.addChild(mRuleTable_mc);
			mRuleTable_mc.Update(retryEnabled, maxDeckCost, deckCostCutList);
			mRuleTable_mc.y = 17;
			mRuleTable_mc.x = 29;

			// The height is taken after the table is filled and positioned: a table 300 high gives
			// 17 + 300 + 90 = 407. Index 0 puts the frame behind the table.
			mFrame_mc = new StitchedFrameView(mRuleTable_mc.y + mRuleTable_mc.height + 90, ColorUtils.HexToColor(0xC1C1C1), StitchedFrameView.WidthType.FULL, true);
			mAsset_mc.addChildAt(mFrame_mc, 0);
		}

		private void AddChildren()
		{
			AddAsset();
		}

		private void RemoveViews()
		{
			if (mFrame_mc != null)
			{
				mFrame_mc.Destroy();
				mAsset_mc.removeChild(mFrame_mc);
				mFrame_mc = null;
			}

			if (mRuleTable_mc != null)
			{
				mRuleTable_mc.Destroy();
				// Detached through its current parent rather than through mAsset_mc directly.
				mRuleTable_mc.parent.removeChild(mRuleTable_mc);
				mRuleTable_mc = null;
			}
		}
	}
}
