/*
 * Cup term view for the result period, which shows the cup title the player received, or a "not
 * joined" message when there is none. The constructor stores the title to show, builds the view
 * and hides the detail button. StartAnimation checks IsExistCupTitleId and reveals either the
 * detail clip or the empty-message clip. In both cases base.StartAnimation runs only after that
 * reveal finishes, or right away when animation is off.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using UnityEngine;
	using Main.Models;
	using Main.Helpers;
    using ReversiD.Common.Essentials;
	using pumpkin.display;
	using pumpkin.events;
	using pumpkin.tweener;
	using Main.Utils;
	using UIControls;
	using Utils;
	using ReversiD.Utils;
	using ReversiD.Views;
	using Assets;

	public class CupResultTermView : AbstractCupTermView
	{
		//
		// Field
		//
		private MovieClip mDetail_mc;
		private MovieClip mCupTitleIcon_mc;
		private MovieClip mCupTitleName_mc;
        private MovieClip mEmpty_mc;

		//
		// Init / Dispose
		//
		public CupResultTermView( Rect rect, CupTitleId resultCupTitleId, CupInfoModel info ) : base( rect, BattleScheduleTerm.RESULT, info )
		{
			// The result title is stored in the inherited field, and IsExistCupTitleId and
			// AddDetail read it from there.
			mDisplayCupTitlId = resultCupTitleId;
            Build();
			InitButtons();
		}

        override public void Destroy()
        {
            base.Destroy();
        }

		//
		// Public
		//
		override public void StartAnimation( bool animated )
		{
            if ( IsExistCupTitleId() )
            {
                ShowDetail( animated );
            }
            else
            {
                ShowEmpty( animated );
            }
		}

		//
		// Override
		//
        override protected float GetTopMargin()
        {
            // This view uses a 30 top margin, while the totalization view uses 70.
            return 30f;
        }

		override protected void Layout()
		{
			base.Layout();
		}

		override protected MovieClip CreateAsset()
		{
			return LinkageSWF.CreateMovieClip(LinkageSWF.CUP, "CupResultTermView");
		}

		override protected void AddChildren()
		{
			base.AddChildren();
            AddPlate();
			AddDetail();
		}

		override protected void InitDetailButton()
		{
			var mc = mAsset_mc.AsMovieClip( "detail_btn" );
			// 非表示
			mc.visible = false;
		}

        /// <summary>
        /// 詳細の追加
        /// </summary>
		private void AddDetail()
		{
			// The detail starts at alpha 0 so that StartAnimation can fade it in.
			mDetail_mc = mAsset_mc.AsMovieClip( "detail_mc" );
			mDetail_mc.alpha = 0; // 予め隠す
            mCupTitleIcon_mc = mDetail_mc.AsMovieClip( "icon_mc" );
            mCupTitleName_mc = mDetail_mc.AsMovieClip( "name_mc" );

            // With a title, its numeric value picks the frame of the icon and name clips. Without
            // one, those clips are stopped and a "not joined" clip is added at the detail's
            // position, also at alpha 0.
            if ( IsExistCupTitleId() )
            {
                int numFrames = (int)mDisplayCupTitlId;
                mCupTitleIcon_mc.gotoAndStop( numFrames );
                mCupTitleName_mc.gotoAndStop( numFrames );
            }
            else
            {
                mCupTitleIcon_mc.stop();
                mCupTitleName_mc.stop();
                mEmpty_mc = LinkageSWF.CreateMovieClip( LinkageSWF.BATTLE_COMMON, "TextNotJoinEvent" );
                mAsset_mc.addChild( mEmpty_mc );
                mEmpty_mc.x = mDetail_mc.x;
                mEmpty_mc.y = mDetail_mc.y;
                mEmpty_mc.alpha = 0;
            }

		}

        /// <summary>
        /// ボタン群を初期化する.
        /// </summary>
		private void InitButtons()
		{
            // 詳細ボタンは非表示
			InitDetailButton();
		}

		private void ShowDetail(bool animated)
		{
			if (animated)
			{
				var delay = 0.1F;

				// The detail grows from 20% to full size over 0.26 seconds and fades in over 0.15
				// seconds, both after 0.1 seconds. The base animation starts when the scale tween
				// completes.
				Scale( mDetail_mc, 0.2F );
				FadeIn( mDetail_mc, 0.15F, delay, false, "linear" );
				ScaleTo( mDetail_mc, 1, 0.26F, delay, false, "easeInOutExpo" ).OnComplete( () => base.StartAnimation( animated ) );
			}
			else
			{
				mDetail_mc.alpha = 1;
				base.StartAnimation(animated);
			}
		}

        private void ShowEmpty( bool animated )
        {
            // The detail clip is hidden because the empty message sits in its place.
            mDetail_mc.visible = false;

            if ( animated  )
            {
                FadeIn( mEmpty_mc, 0.1f, 0.1f, false, "linear" ).OnComplete( () => base.StartAnimation( animated ) );
            }
            else
            {
                mEmpty_mc.alpha = 1;
                base.StartAnimation( animated );
            }
        }
	}
}
