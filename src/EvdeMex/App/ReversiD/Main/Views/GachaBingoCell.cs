/*
 * Drives one bingo cell: a placeholder layout clip gives the position, and the cell, light, ray
 * and reward clips are placed there and added to the placeholder's parent. Each animation method
 * is a coroutine that steps an AnimateOperation each frame until keepWaiting turns false, writing
 * its value to a clip property. Blink and ray animations are kept in fields so SetLight, HideRay
 * and Destroy can stop them.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class GachaBingoCell
	{
		MovieClip mCellLayoutMc;
		MovieClip mCellMc;
		MovieClip mActiveLightMc;
		MovieClip mRayMc;
		RewardThumbnail mRewardThumb;
		AnimateOperation mBlinkAnim;
		AnimateOperation mRayAnim;

		public GachaBingoCell( int index, MovieClip cellLayout )
		{
			this.index = index;
			mCellLayoutMc = cellLayout;
		}

		public int    index          { get; private set; }
		/// <summary>
		/// Reads the light child, so it needs CreateCell to have run first.
		/// </summary>
		public bool   isLightOn      { get { return mActiveLightMc.visible; } }
		public float  x              { get { return mCellLayoutMc.x; } }
		public float  y              { get { return mCellLayoutMc.y; } }

		public void CreateCell( bool isChecked )
		{
			mCellMc = LinkageSWF.CreateMovieClip( LinkageSWF.GACHA_BINGO, isChecked ? "BingoCellChecked" : "BingoCellNormal" );
			mCellMc.stopAll();
			mActiveLightMc = mCellMc.getChildByName<MovieClip>( "Light" );
			SetLayout( mCellMc, mCellLayoutMc );
		}

		public void CreateRay()
		{
			mRayMc = LinkageSWF.CreateMovieClip( LinkageSWF.GACHA_BINGO, "BingoCellRay" );
			mRayMc.visible = false;
			SetLayout( mRayMc, mCellLayoutMc );
		}

		public void SetReward( RewardThumbnail rewardThumb, MovieClip rewardLayout )
		{
			mRewardThumb = rewardThumb;
			SetLayout( rewardThumb, rewardLayout );
		}

		/// <summary>
		/// Copies only the layout's x and y, then attaches the clip to the layout's parent as a
		/// sibling of the placeholder.
		/// </summary>
		static void SetLayout( DisplayObjectContainer mc, DisplayObjectContainer layout )
		{
			mc.x = layout.x;
			mc.y = layout.y;
			layout.parent.addChild( mc );
		}

		/// <summary>
		/// Taking the field by ref lets this clear the caller's field; a null field is left as is.
		/// </summary>
		static void StopAnim( ref AnimateOperation anim )
		{
			if ( anim == null )
			{
				return;
			}
			anim.Stop();
			anim = null;
		}

		public IEnumerator Blink( AnimateOperation.Settings animSettings )
		{
			mActiveLightMc.visible = true;

			var blinkAnim = new AnimateOperation( 0.0f, 1.0f, animSettings );
			// Stored so SetLight can stop the blink early.
			mBlinkAnim = blinkAnim;
			while ( blinkAnim.keepWaiting )
			{
				mActiveLightMc.alpha = blinkAnim.value;
				yield return null;
			}
		}

		public void SetLight( bool state )
		{
			StopAnim( ref mBlinkAnim );
			// Resets alpha because a stopped blink can leave the light partly faded.
			mActiveLightMc.alpha = 1.0f;
			mActiveLightMc.visible = state;
		}

		public IEnumerator PopupReward( AnimateOperation.Settings animSettings )
		{
			// Screen y grows downward in this display list, so subtracting 20 lifts the thumbnail
			// by 20 units.
			float rewardToY = mRewardThumb.y - 20.0f;
			var rewardAnim = new AnimateOperation( mRewardThumb.y, rewardToY, animSettings );
			while ( rewardAnim.keepWaiting )
			{
				mRewardThumb.y = rewardAnim.value;
				yield return null;
			}
		}

		public void HideReward()
		{
			if ( mRewardThumb == null )
			{
				return;
			}
			mRewardThumb.visible = false;
		}

		public IEnumerator RotateRay( AnimateOperation.Settings animSettings )
		{
			mRayMc.visible = true;

			var rayAnim = new AnimateOperation( 0.0f, 360.0f, animSettings );
			mRayAnim = rayAnim;
			while ( rayAnim.keepWaiting )
			{
				mRayMc.rotation = rayAnim.value;
				yield return null;
			}
		}

		public void HideRay()
		{
			StopAnim( ref mRayAnim );
			mRayMc.visible = false;
		}

		public IEnumerator AddCheck( AnimateOperation.Settings animSettings )
		{
			// Builds the checked variant and places it at the same spot; SetLight then stops any
			// blink and shows the light fully.
			CreateCell( true );
			SetLight( true );

			// Scale runs from 2 down to 1, so the check lands from double size onto its normal
			// size.
			var checkAnim = new AnimateOperation( 2.0f, 1.0f, animSettings );
			while ( checkAnim.keepWaiting )
			{
				mCellMc.scaleX = mCellMc.scaleY = checkAnim.value;
				yield return null;
			}
		}

		public IEnumerator BingoBlink( AnimateOperation.Settings animSettings )
		{
			var anim = new AnimateOperation( 1.0f, 2.0f, animSettings );
			var bgMc = mCellMc.getChildByName<MovieClip>( "Bg" );
			while ( anim.keepWaiting )
			{
				// The value runs 1 to 2 and is rounded to a frame, for example 1.4 gives frame 1
				// and 1.6 gives frame 2, toggling the background and light frames together.
				int val = (int)UnityEngine.Mathf.Round( anim.value );
				bgMc.gotoAndStop( val );
				mActiveLightMc.gotoAndStop( val );
				yield return null;
			}
		}

		public void Destroy()
		{
			StopAnim( ref mBlinkAnim );
			StopAnim( ref mRayAnim );
		}
	}
}
