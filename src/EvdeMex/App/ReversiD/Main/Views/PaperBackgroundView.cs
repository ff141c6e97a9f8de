/*
 * Covers a given area with copies of a paper strip, each scaled to the full width and stacked
 * downward until the height is reached.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// 紙風のバックグラウンドを描画する。
	/// </summary>
	public class PaperBackgroundView : AppDisplayObjectContainer
	{
		#region private fields

		private float mTotalWidth;
		private float mTotalHeight;

		#endregion

		#region Life cycle
		
		public PaperBackgroundView (float totalWidth, float totalHeight)
		{
			mTotalWidth = totalWidth;
			mTotalHeight = totalHeight;
			AddChildren ();
		}

		#endregion
		
		#region Layout
		
		private void AddChildren ()
		{
			AddAsset ();

			pumpkin.display.MovieClip paperRepeat_mc;

			var posY = 0f;

			// Stops once posY reaches the height, so the last strip may extend past it, and a
			// height of 0 or less adds no strips.
			while (mTotalHeight > posY) {
				paperRepeat_mc = LinkageSWF.CreateMovieClip (LinkageSWF.MENU, "BgPaperRepeat");
				// Scaling is uniform: a 100-wide strip on a 500-wide area gets scale 5, so its
				// height grows fivefold too.
				var scale = mTotalWidth / paperRepeat_mc.width;
				paperRepeat_mc.scaleX = paperRepeat_mc.scaleY = scale;
				paperRepeat_mc.y = posY;
				mAsset_mc.addChild (paperRepeat_mc);

				// Stepping by the scaled height minus one makes neighbouring strips overlap by one
				// unit.
				posY += paperRepeat_mc.height - 1; //隙間
			}
		}
		#endregion
	}
}
