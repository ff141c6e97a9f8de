/*
 * Draws a row of page dots, one MovieClip per page, where the selected page shows frame 2 and
 * every other page shows frame 1.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class PageControl : AppDisplayObjectContainer
	{
		private int mIndex = 0;
		/// <summary>
		/// Fixed at construction, so the number of dots never changes afterwards.
		/// </summary>
		private int mTotal;
		private List<pumpkin.display.MovieClip> mIndicators;

		#region Life cycle
		
		public PageControl (int total)
		{
			mTotal = total;
			AddChildren ();
			Layout ();
			SelectedIndex = 0;
		}
		#endregion
		
		#region Public API
		public int SelectedIndex {
			get {
				return mIndex;	
			}
			set {
				mIndex = value;
				// Out-of-range values are clamped: with 5 pages, 7 becomes 4 and -1 becomes 0.
				// With 0 pages the index becomes -1 and no dot is selected.
				if (value < 0) {
					mIndex = 0;
				} else if (value >= mTotal) {
					mIndex = mTotal - 1;
				}else {
					mIndex = value;
				}

				var i = 0;
				foreach (var mc in mIndicators) {
					mc.gotoAndStop (i == mIndex ? 2 : 1);
					i ++;
				}
			}
		}
		#endregion
		
		#region Layout
		
		private void AddChildren ()
		{
			AddAsset ();
			
			mIndicators = new List<pumpkin.display.MovieClip> ();
			
			pumpkin.display.MovieClip mc = null;
			var x = 0f;

			for (int i = 0; i < mTotal; i ++) {
				mc = LinkageSWF.CreateMovieClip (LinkageSWF.EMBED_ASSETS, "PageControlIndicator");
				mAsset_mc.addChild (mc);
				mIndicators.Add (mc);
				// Dots are spaced 30 units apart, and x stays 0, so dot i sits at 30 * i.
				mc.x = 30 * i + x;
				mc.stop ();
			}
		}
		#endregion
	}
}
