/*
 * Builds the right panel of the progress plate: six threshold bars, one for each of the first six
 * ranking-threshold models, bound in order to the child clips bar_1_mc through bar_6_mc. Whether a
 * bar is active depends on the cup title, and each bar receives its model's from/to range and last
 * flag. Destroy destroys every bar before the base teardown.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using System.Collections.Generic;
	using pumpkin.display;
	using UnityEngine;
	using Zenject;
	using EvdeMex.App.ReversiD;
	using EvdeMex.App.ReversiD.UIControls;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Common;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Main.Models;
	using EvdeMex.App.ReversiD.Main.Utils;
	using EvdeMex.App.ReversiD.Views;

	public class CupProgressPlateRight : AppDisplayObjectContainer
	{
		private CupTitleId mCupTitleId;
		private List<ImmutableRankingThresholdModel> mThresholds;
		private List<CupProgressPlateRightBar> mBars;
		private MovieClip mBase_mc;

		//--------------------------------------------------
		//
		// public functions
		//
		//--------------------------------------------------

		public CupProgressPlateRight(MovieClip asset, CupTitleId titleId, List<ImmutableRankingThresholdModel> thresholds)
			: base(asset)
		{
			this.mCupTitleId = titleId;
			this.mThresholds = thresholds;

			this.AddChildren();

			this.Layout();
		}

		public override void Destroy()
		{
			if (mBars != null)
			{
				mBars.ForEach((CupProgressPlateRightBar bar) =>
				{
					bar.Destroy();
				});
				mBars = null;
			}

			base.Destroy();
		}

		//--------------------------------------------------
		//
		// Override functions
		//
		//--------------------------------------------------

		protected override void Layout()
		{
			base.Layout();
		}

		//--------------------------------------------------
		//
		// private functions
		//
		//--------------------------------------------------

		private void AddChildren()
		{
			mBars = new List<CupProgressPlateRightBar>();

			var id = (int)mCupTitleId;
			var existTitleId = (mCupTitleId != CupTitleId.UNKNOWN);

			// The index mThresholds[i - 1] needs at least six thresholds; a shorter list throws
			// ArgumentOutOfRangeException.
			for (var i = 1; i <= 6; i++)
			{
				var model = mThresholds[i - 1];

				var asset = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "bar_" + i + "_mc");

				// Bar i is active when the title's numeric value is at most i; for example, title
				// value 3 makes bars 3 to 6 active and bars 1 and 2 inactive. With UNKNOWN no bar
				// is active.
				var active = (existTitleId && (id <= i));
				var bar = new CupProgressPlateRightBar(asset, existTitleId, active, model.From, model.To, model.IsLast);
				mAsset_mc.addChild(bar);

				mBars.Add(bar);
			}
		}
	}
}
