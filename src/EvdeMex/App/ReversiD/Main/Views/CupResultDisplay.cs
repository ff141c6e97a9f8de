/*
 * Full-screen result presentation for a cup: the title, the cup title's icon and name, and the
 * player's ranking and point totals. The constructor builds everything hidden and lays it out.
 * Show switches the scene into 3D-effect mode and runs StartAnimation. That method starts delayed
 * tweens for each part and a coroutine that runs the light effect, enables tap-to-close, waits
 * DISPLAY_INTERVAL_SECONDS and then closes. A tap and the timer both lead to Close, which restores
 * the scene, stops the coroutine and fires the completion callback at most once.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using System;
	using System.Collections;
	using ReversiD.Common.Essentials;
	using Main.Helpers;
	using Main.Utils;
	using Models;
	using pumpkin.display;
	using pumpkin.swf;
	using pumpkin.text;
	using pumpkin.tweener;
	using Assets;
	using UIControls;
	using UnityEngine;
    using Utils;
    using ReversiD.Utils;
	using ReversiD.Views;

	public class CupResultDisplay : AppDisplayObjectContainer
	{
		//
		// Constant
		//
        private const int DISPLAY_INTERVAL_SECONDS = 5;


		//
		// Field
		//
		private CupTitleId mTitleId;
		private long mRanking;
		private long mPoint;
		private Action mCompleteCallback;

		/// <summary>
		/// Coroutine for the light, close-button, wait and close sequence; it is kept so Close and
		/// Destroy can stop it early.
		/// </summary>
		private Routine2 mAnimationTask;

		private UIButton mCloseButton;

		private CharacterView mCharacter_mc;
		private MovieClip mTitle_mc;
		private MovieClip mSubTitle_mc;
		private MovieClip mCupTitleDetail_mc;
        private GameObject mEffect_go;
        private BackgroundView mLight_mc;

		private BitmapFontDisplay mRanking_mc;
		private BitmapFontDisplay mPoint_mc;

        //
        // Init / Dispose
        //   
		public CupResultDisplay (CupTitleId titleId, long ranking, long point, Action completeCallback)
		{
			mTitleId = titleId;
			mRanking = ranking;
			mPoint = point;
			mCompleteCallback = completeCallback;

			AddChildren ();
			Layout ();
		}

		override public void Destroy()
		{
			base.Destroy ();
			// Destroy also restores the scene state, because Close may never have run, for example
			// when the view is torn down mid-animation.
			Activate (false);
			RemoveEffect ();
            RemoveBrightnessLight ();
			RemoveRanking ();
			RemovePoint ();

			mCompleteCallback = null;

			DestroyCloseButton ();

			UnityUtils.StopCoroutine( mAnimationTask );
		}

        //
        // Public
        //
        public void Show()
        {
            Activate( true );
            StartAnimation();
        }


        //
        // Override
        //
		override protected void Layout()
		{
			base.Layout ();
			var defaultScale = LayoutUtils.MIN_SCALE;

			// Each element's current y is taken as its position on the 768-centred design sheet,
			// so the asset's authored positions decide where it lands vertically.
			LayoutCenterXAt (mTitle_mc, defaultScale, mTitle_mc.y);
			LayoutCenterXAt (mSubTitle_mc, defaultScale, mSubTitle_mc.y);
			LayoutCenterXAt (mCupTitleDetail_mc, defaultScale, mCupTitleDetail_mc.y);

			// Ranking and point use fixed design y values because they are created in code rather
			// than placed in the asset.
			LayoutCenterXAt( mRanking_mc, defaultScale, 1133f );
			LayoutCenterXAt( mPoint_mc, defaultScale, 1300f );
			// This replaces the centre x set by LayoutCenterXAt with half the leftover width,
			// which centres these number displays by their width.
			mRanking_mc.x = (LayoutUtils.STAGE_W - mRanking_mc.width) * 0.5f;
			mPoint_mc.x = (LayoutUtils.STAGE_W - mPoint_mc.width) * 0.5f;
		}

		private void LayoutCenterXAt( DisplayObject target_mc, float scale, float psdY )
		{
			Scale( target_mc, scale );

			float w = LayoutUtils.STAGE_W * 0.85f;
			// Anything at least 85% of the stage width is shrunk to that width, and scaleY copies
			// scaleX so the aspect ratio stays the same.
			if( target_mc.width >= w )
			{
				target_mc.width = w;
				target_mc.scaleY = target_mc.scaleX;
			}
			float psdMaxHeight = 768;    
			float ratio = (psdY - psdMaxHeight) / psdMaxHeight; // center = 0, top = -1, bottom = 1
			float bottom = LayoutUtils.STAGE_H * 0.5f;
			// Example: psdY 1133 gives ratio (1133-768)/768 ≈ 0.475, so y ≈ STAGE_H/2 × 1.475, a
			// little below three quarters of the stage height.
			target_mc.y = bottom + (ratio * bottom);
			target_mc.x = LayoutUtils.STAGE_W * 0.5f;
		}

        //
        // Init UI
        //
		private void AddChildren()
		{
			AddAsset (LinkageSWF.CreateMovieClip(LinkageSWF.CUP, "CupResultDisplay"));

			InitTitle ();
			InitCupTitleId ();
			AddRanking ();
			AddPoint ();
		}

		private void InitTitle()
		{
			mTitle_mc = mAsset_mc.AsMovieClip( "title_mc" );
			mSubTitle_mc = mAsset_mc.AsMovieClip( "subTitle_mc" );

            // 初期状態では表示させない
			mTitle_mc.alpha = 0;
			mSubTitle_mc.alpha = 0;
		}

		private void InitCupTitleId()
		{
			mCupTitleDetail_mc = mAsset_mc.AsMovieClip( "cupTitleDetail_mc" );
			var icon_mc = mCupTitleDetail_mc.AsMovieClip( "icon_mc" );
			var name_mc = mCupTitleDetail_mc.AsMovieClip( "name_mc" );

            // The enum's numeric value is used directly as the frame number of both the icon and
            // the name clip, so the asset's frames must follow the CupTitleId order.
            int numFrames = (int)mTitleId;
			icon_mc.gotoAndStop( numFrames );
			name_mc.gotoAndStop( numFrames );

			mCupTitleDetail_mc.alpha = 0;
		}

        private void AddRanking()
		{
            // The label is the number with a suffix, for example ranking 3 becomes "3R".
            mRanking_mc = BitmapFontDisplayFactory.Create(NumberStyle.GOLD164, mRanking + "R");
            mAsset_mc.addChild(mRanking_mc);

			mRanking_mc.alpha = 0;
		}

        private void RemoveRanking()
        {
            if (mRanking_mc != null)
            {
                mRanking_mc.Destroy();
                mRanking_mc = null;
            }
        }

        private void AddPoint()
		{
            mPoint_mc = BitmapFontDisplayFactory.Create(NumberStyle.SILVER164, mPoint + "P");
            mPoint_mc.Size = 100f; // Ticketとのバランスよりポイントのサイズを小さくしている
            mAsset_mc.addChild(mPoint_mc);

			mPoint_mc.alpha = 0;
        }

        private void RemovePoint()
        {
            if (mPoint_mc != null)
            {
                mPoint_mc.Destroy();
                mPoint_mc = null;
            }
        }

        //
        // Animation
        //
        /// <summary>
        /// 閉じるボタンの初期化
        /// </summary>
        private void InitCloseButton()
        {
            // The whole display acts as the button, so a tap anywhere closes it. This is only
            // created after the light step, so taps during the intro do nothing.
            mCloseButton = new UIButton( this, _ => Close() );
            mCloseButton.PressedColor = Color.white;
        }

        /// <summary>
        /// 閉じるボタンの破棄
        /// </summary>
        private void DestroyCloseButton()
        {
            if ( mCloseButton != null )
            {
                mCloseButton.Destroy();
                mCloseButton = null;
            }
        }

        /// <summary>
        /// 輝度を上げる光演出を生成する.
        /// </summary>
        private void AddBrightnessLight()
        {
            // Removing first means a repeated call replaces the light instead of leaking the old
            // one.
            RemoveBrightnessLight();
            mLight_mc = new BackgroundView( BackgroundStyle.WHITE );
            addChild( mLight_mc );
            mLight_mc.visible = false;
        }

        /// <summary>
        /// 輝度を上げる光演出を破棄する.
        /// </summary>
        private void RemoveBrightnessLight()
        {
            if ( mLight_mc != null )
            {
                mLight_mc.Destroy();
                mLight_mc = null;
            }
        }

		private void AddEffect()
		{
            // サウンドの再生(カットイン音を再利用する)
            AudioManager.PlayAudioEvent("sfx_sys035");

            // Any earlier particle object is destroyed before a new one is made, so only one
            // effect exists at a time.
            RemoveEffect();
            mEffect_go = ParticleFactory.CreateCardRarity(ReversiD.Common.Essentials.RarityType.A, CameraHelper.Front3DLayer, CameraHelper.Back3DLayer );
        }

        private void RemoveEffect()
        {
            if( mEffect_go != null )
            {
                UnityEngine.Object.Destroy( mEffect_go );
                mEffect_go = null;
            }
        }


        private void StartAnimation()
        {
            ShowTitle();
            ShowCupTitleId();
            ShowRankingAndPoint();
            // The title, cup title and number tweens run on their own delays (0, 0.2, 0.9 and 1.7
            // seconds), while this sequence runs in parallel with them.
            mAnimationTask =
                Routine2.Serial (
                    ShowBrightnessLight() //輝度を上げる
                    , Routine2.Func( InitCloseButton )
                    , Routine2.Wait( DISPLAY_INTERVAL_SECONDS )
					, Routine2.Func( Close )
                );
            UnityUtils.StartCoroutine( mAnimationTask );
        }


        private void Close()
        {
            // Close can be reached from the button tap and from the timer step, so its steps have
            // to tolerate a second call.
            Activate( false );
            visible = false;
            RemoveEffect();

            // 終了時、強制的にコルーチンを殺す
            UnityUtils.StopCoroutine( mAnimationTask );
            // The callback is cleared after the call so a second Close does not fire it again.
            if ( mCompleteCallback != null )
            {
                mCompleteCallback();
                mCompleteCallback = null;
            }
        }

        private void Activate( bool isActive )
        {
            // ステージの背景を非表示にし、3Dの背景を表示する。(ウィンドウ表示開始時)
            CameraHelper.Activate3Ds( isActive );
            CameraHelper.ActivateBack2D( isActive );
            // With true, the 3D layers and back 2D are shown and the background and UI layer are
            // hidden; with false, each of these is reversed.
            MainScene.Instance.HiddenBackground = isActive;

            CameraHelper.UILayer.visible = !isActive;
        }

		private IEnumerator ShowBrightnessLight()
		{
			bool animating = true;
            // If the light does not exist yet it is created, added and hidden before the fade.
            if( mLight_mc == null )
            {
                AddBrightnessLight(); // ライト演出作成
            }
            FadeOut( mLight_mc, 0.3f, 0, false )
                .OnComplete( () => animating = false );

			// The coroutine waits one frame at a time until the fade's OnComplete clears the flag,
			// which holds back the close button and timer steps until then.
			while( animating )
			{
				yield return null;
			}
			mLight_mc.alpha = 0;
			mLight_mc.visible = true;
		}

        private void ShowTitle()
        {
            var delay = 0f;
            var duration = 0.4f;
            var timing = "easeInOutExpo";

            // The current scaleX is the resting size, so the title starts at double size and
            // shrinks back to it while fading in. The subtitle uses the title's scale and starts
            // 0.2 seconds later.
            float defaultW = mTitle_mc.scaleX;
            Scale( mTitle_mc, defaultW * 2f );

            ScaleTo( mTitle_mc, defaultW, duration, delay, false, timing )
                .OnStart(
                    () => FadeIn( mTitle_mc, duration, 0, false, timing )
                );

            delay = 0.2f;
            Scale( mSubTitle_mc, defaultW * 2f );

            ScaleTo( mSubTitle_mc, defaultW, duration, delay, false, timing )
                .OnStart(
                    () => FadeIn( mSubTitle_mc, duration, 0, false, timing )
                );
        }

        private void ShowCupTitleId()
        {
            var delay = 0.9f;
            var duration = 0.5f;
            var timing = "easeOutExpo";

            float defaultW = mCupTitleDetail_mc.scaleX;
            // The cup title detail grows from 30% of its size. The particle effect is spawned when
            // that tween starts, 0.9 seconds in.
            Scale( mCupTitleDetail_mc, defaultW * 0.3f );

            ScaleTo( mCupTitleDetail_mc, defaultW, duration, delay, false, timing )
                .OnStart(
                    () =>
                    {
                        FadeIn( mCupTitleDetail_mc, 0.2f, 0, false, timing );
                        AddEffect();
                    }
                );
        }

        /// <summary>
        /// 順位とポイントのアニメーション.
        /// </summary>
        private void ShowRankingAndPoint()
        {
            var delay = 1.7f;
            var duration = 0.2f;

            FadeIn( mRanking_mc, duration, delay, false, "linear" ); // フェードのみであれば、インチキ臭さが減るので線形補完で
            FadeIn( mPoint_mc, duration, delay, false, "linear" ); // フェードのみであれば、インチキ臭さが減るので線形補完で
        }
	}
}
