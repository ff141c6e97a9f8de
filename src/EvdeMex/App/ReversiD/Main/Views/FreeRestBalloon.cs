/*
 * Builds a speech-balloon graphic that shows two numbers side by side, the rest count given at
 * construction in yellow and a fixed 1 in pink. The numbers are children of the balloon asset and
 * are destroyed in Destroy before the base cleanup runs. The balloon ignores the mouse, so taps
 * reach what lies beneath it.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;


namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// ガチャ引く回数表示（無料機能追加したボタンで表示される風船UI）
	/// </summary>
	public class FreeRestBalloon : AppDisplayObjectContainer
	{
		/// <summary>
		/// Count shown on the left. It is set only in the constructor, and the balloon must be
		/// rebuilt to show a new value.
		/// </summary>
		private int mRest;
		private BitmapFontDisplay mRestCount_mc;
		private BitmapFontDisplay mFreeCount_mc;

		public FreeRestBalloon( int rest )
		{
			// Stored before AddChildren runs, because AddRestCount reads it.
			mRest = rest;
			
			AddChildren();
			Layout();
		}
		
		public override void Destroy()
		{
			// The number displays are destroyed explicitly and their fields are nulled, so a
			// second Destroy call skips them.
			RemoveRestCount();
			RemoveFreeCount();

			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{
			var asset = LinkageSWF.CreateMovieClip( LinkageSWF.GACHA,
																							"BalloonFreeRest" );
			// Turned off so the balloon does not catch touches meant for the button it sits on.
			asset.mouseEnabled = false;
			AddAsset( asset );

			AddRestCount();
			AddFreeCount();
		}

		private void AddRestCount()
		{
			mRestCount_mc = BitmapFontDisplay.Create( LinkageSWF.MAIN_NUMBERS,
																								NumberStyle.YELLOW100,
																								Align.CENTER,
																								1.0f );
			mAsset_mc.addChild( mRestCount_mc );
			mRestCount_mc.Num = mRest;
			mRestCount_mc.Size = 48;
			// Both numbers share y = 35 and are centre-aligned, so x is the centre of each: -133
			// for the rest count and 25 for the free count.
			mRestCount_mc.x = -133;
			mRestCount_mc.y = 35;
		}

		private void AddFreeCount()
		{
			mFreeCount_mc = BitmapFontDisplay.Create( LinkageSWF.MAIN_NUMBERS,
																								NumberStyle.PINK100,
																								Align.CENTER,
																								1.0f );
			mAsset_mc.addChild( mFreeCount_mc );
			// Always 1, whatever the rest count is.
			mFreeCount_mc.Num = 1;
			mFreeCount_mc.Size = 48;
			mFreeCount_mc.x = 25;
			mFreeCount_mc.y = 35;
		}

		private void RemoveRestCount()
		{
			if ( mRestCount_mc != null )
			{
				mRestCount_mc.Destroy();
				mRestCount_mc = null;
			}
		}

		private void RemoveFreeCount()
		{
			if ( mFreeCount_mc != null )
			{
				mFreeCount_mc.Destroy();
				mFreeCount_mc = null;
			}
		}
	}
}
