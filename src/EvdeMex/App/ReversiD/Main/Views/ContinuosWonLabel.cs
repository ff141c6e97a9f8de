/*
 * Builds a win-streak label from a count given at construction. Counts below MUSOU_COUNT are drawn
 * as gold bitmap digits followed by a suffix clip. Counts at or above it show a single special
 * clip instead of the digits. The label is built once; changing the count means building a new
 * label.
 */
using System;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class ContinuosWonLabel : AppDisplayObjectContainer
	{
		public int Count { get; private set; }

		/// <summary>
		/// The threshold is inclusive: 19 shows digits, while 20 and above show the special clip.
		/// </summary>
		private const int MUSOU_COUNT = 20;
		int mWonCount;
		BitmapFontDisplay mWonCount_txt;
		MovieClip mMusou_mc;

		public ContinuosWonLabel(int wonCount)
		{
			mWonCount = wonCount;
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		void AddChildren()
		{
			AddAsset(null);
			if(mWonCount < MUSOU_COUNT) {
				AddContinuosWonCount();
			} else {
				AddMusou();
			}
		}

		void AddContinuosWonCount()
		{
			mWonCount_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164);
			mWonCount_txt.Size = 35;
			mAsset_mc.addChild(mWonCount_txt);
			// Setting the string before positioning the suffix gives the digits a measured width
			// to place against.
			mWonCount_txt.String = mWonCount + string.Empty;
			var suffix_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ContinuosWonLabel");
			mAsset_mc.addChild(suffix_mc);
			// The suffix sits 3 units to the right of the digits. Its bottom lines up with the
			// digits' bottom, shifted down by 4.
			suffix_mc.x = mWonCount_txt.width + 3f;
			suffix_mc.y = mWonCount_txt.height - suffix_mc.height + 4f;
		}

		void AddMusou()
		{
			var musou_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ContinuosWonLabel_MUSOU");
			mAsset_mc.addChild(musou_mc);
		}
	}
}
