/*
 * Renders one ranking-threshold bar. It picks the base frame (1 when active, 2 when not), builds a
 * "from - to" label, or just "from -" for the last bar, in the WHITE100i font, then scales and
 * fits the label and places it to the left of the asset's origin. When a title is known, an
 * inactive bar drops 10 units, and every inactive bar shows its label at half opacity.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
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

	public class CupProgressPlateRightBar : AppDisplayObjectContainer
	{
		private DisplayObjectContainer mNumbers_mc;
		private BitmapFontDisplay mFrom_mc;
		private BitmapFontDisplay mHyphn_mc;
		private BitmapFontDisplay mTo_mc;

		//--------------------------------------------------
		//
		// public functions
		//
		//--------------------------------------------------

		public CupProgressPlateRightBar(MovieClip asset, bool existTitleId, bool active, long from, long to, bool isLast)
			: base(asset)
		{
			this.AddChildren(existTitleId, active, from, to, isLast);
		}

		public override void Destroy()
		{
			base.Destroy();

			if (mFrom_mc != null)
			{
				mFrom_mc.Destroy();
				mFrom_mc = null;
			}

			if (mTo_mc != null)
			{
				mTo_mc.Destroy();
				mTo_mc = null;
			}

			if (mHyphn_mc != null)
			{
				mHyphn_mc.Destroy();
				mHyphn_mc = null;
			}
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

		private void AddChildren(bool existTitleId, bool active, long from, long to, bool isLast)
		{
			var base_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "base_mc");
			base_mc.gotoAndStop((active) ? 1 : 2);
			if (existTitleId)
			{
				// Only when a title exists does an inactive bar drop 10 units; with UNKNOWN all
				// bars keep their layout position.
				mAsset_mc.y = (active) ? mAsset_mc.y : mAsset_mc.y + 10;
			}

			mNumbers_mc = new DisplayObjectContainer();

			mFrom_mc = BitmapFontDisplayFactory.Create(NumberStyle.WHITE100i, from + "", 0.9f);
			mNumbers_mc.addChild(mFrom_mc);

			mHyphn_mc = BitmapFontDisplayFactory.Create(NumberStyle.WHITE100i, "-");
			mNumbers_mc.addChild(mHyphn_mc);
			// The hyphen follows the "from" number with a 10-unit gap, and the "to" number follows
			// the hyphen with another 10-unit gap.
			mHyphn_mc.x = mFrom_mc.width + 10;

			if (isLast == false)
			{
				mTo_mc = BitmapFontDisplayFactory.Create(NumberStyle.WHITE100i, to + "", 0.9f);
				mNumbers_mc.addChild(mTo_mc);
				mTo_mc.x = mHyphn_mc.width + mHyphn_mc.x + 10;
			}

			// The label is scaled to 0.52 first, so the fit check below measures the scaled width.
			Scale(mNumbers_mc, 0.52f);
			mAsset_mc.addChild(mNumbers_mc);

			var left = 50;
			var right = 115;
			// Available width is the base width minus 50 of left padding and 115 of right padding;
			// a 400-wide base leaves 235, and a 300-wide label would shrink to 235 with uniform
			// scale.
			var margin = (base_mc.width - left - right);

			if (mNumbers_mc.width > margin)
			{
				mNumbers_mc.width = margin;
				mNumbers_mc.scaleY = mNumbers_mc.scaleX;
			}

			mNumbers_mc.alpha = (active) ? 1f : 0.5f;
			// The negative x puts the label's right edge 115 units to the left of the asset's
			// origin.
			mNumbers_mc.x = -mNumbers_mc.width - right;
			// Centres the label in a 70-high band offset down by 19; a 40-high label lands at y =
			// 15 + 19 = 34.
			mNumbers_mc.y = (70 - mNumbers_mc.height) * 0.5f + 19;
		}
	}
}
