/*
 * Composes the rule table from the SWF asset. Its "battleRule_mc" and "deckRule_mc" child clips
 * are each wrapped in a section view. Update splits its arguments between them: the retry flag
 * goes to the battle section, and the cost cap and cost-cut list go to the deck section. Both
 * sections are created in the constructor, so Update may be called right away. Destroy releases
 * each section and tolerates one already being null.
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
	public class RuleTableView : AppDisplayObjectContainer
	{
		private RuleTableViewBattleRule mBattleRule_mc;
		private RuleTableViewDeckRule mDeckRule_mc;

		public RuleTableView()
		{
			AddChildren();
		}

		public override void Destroy()
		{
			RemoveRules();
			base.Destroy();
		}

		public void Update(bool retryEnabled, int maxDeckCost, List<IDeckCostCut> deckCostCutList)
		{
			mBattleRule_mc.Update(retryEnabled);
			mDeckRule_mc.Update(maxDeckCost, deckCostCutList);
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TOWER, "RuleTableView"));
			AddRules();
		}

		private void AddRules()
		{
			// The asset must be added first, because both section clips are looked up inside it by
			// name.
			var battleRule_mc = AsMovieClip(mAsset_mc, "battleRule_mc");
			mBattleRule_mc = new RuleTableViewBattleRule(battleRule_mc);
			mAsset_mc.addChild(mBattleRule_mc);

			var deckRule_mc = AsMovieClip(mAsset_mc, "deckRule_mc");
			mDeckRule_mc = new RuleTableViewDeckRule(deckRule_mc);
			mAsset_mc.addChild(mDeckRule_mc);
		}

		private void RemoveRules()
		{
			if (mBattleRule_mc != null)
			{
				mBattleRule_mc.Destroy();
				mAsset_mc.removeChild(mBattleRule_mc);
				mBattleRule_mc = null;
			}

			if (mDeckRule_mc != null)
			{
				mDeckRule_mc.Destroy();
				mAsset_mc.removeChild(mDeckRule_mc);
				mDeckRule_mc = null;
			}
		}

	}
}
