/*
 * Shows a "+N" bitmap label whose transparency pulses every frame, and shows nothing at all when N
 * is zero or negative.
 */
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class PlusNumberView : AppDisplayObjectContainer
	{
		#region private fields

		private BitmapText mNum_mc;

		private int mNum;

		#endregion

		#region Life cycle
		
		public PlusNumberView (int num)
		{
			mNum = num;

			// For zero or negative numbers no asset, text or frame listener is created.
			if (mNum <= 0)
				return;

			AddChildren ();
		}
		#endregion
		
		#region Layout
		
		private void AddChildren ()
		{
			AddAsset ();
			(mAsset_mc as pumpkin.display.MovieClip).mouseEnabled = false;

			mNum_mc = new BitmapText (BitmapTextType.POWER_UP, UnityEngine.TextAlignment.Right, TextBaseline.MIDDLE);
			mAsset_mc.addChild (mNum_mc);
			mNum_mc.Text = "+" + mNum;

			var value = 0f;
			var loop = 0f;

			addEventListener (pumpkin.events.CEvent.ENTER_FRAME, (pumpkin.events.EventDispatcher.EventCallback)((pumpkin.events.CEvent e) => {
				// Each frame advances 0.09 radians, and because the absolute sine repeats every
				// pi, one fade-out and fade-in takes about 35 frames.
				loop += 0.09f;
				value = UnityEngine.Mathf.Sin (loop);
				mNum_mc.alpha = UnityEngine.Mathf.Abs (value);
			}));
		}
		#endregion
	}
}
