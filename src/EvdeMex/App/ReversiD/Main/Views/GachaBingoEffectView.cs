/*
 * Plays the full-screen "reach" or "bingo" effect of the gacha bingo screen. This involves a
 * rotating ray overlay in this container, a text clip placed on the shared foreground 2D stage,
 * and, for BINGO only, a star particle on the front 3D layer. Timings come from the
 * GachaBingoViewSettings resource loaded in the constructor. Appear is a coroutine: it fades
 * things in, starts the ray spin alongside, waits for the text scale-in and, for REACH only, fades
 * everything out again. Destroy must be called to remove the text from the foreground stage and
 * turn the extra camera layers back off, since neither belongs to this container.
 */
using pumpkin.display;
using pumpkin.text;
using pumpkin.utils;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using System.Collections;
using UnityEngine;


namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// ビンゴエフェクト表示
	/// </summary>
	public class GachaBingoEffectView : AppDisplayObjectContainer
	{
		// 全滅タイプ
		private ImmutableGachaBingoModel.Type mBingoType;

		// 表示設定
		private GachaBingoViewSettings mViewSettings;

		// 回転で使うレイ
		private MovieClip mRayMc;
		// 文字パーツ
		private MovieClip mTextMc;
		// ビンゴエフェクト用の星パーティクル
		private GameObject mStarParticle;

		// レイ回転アニメーション
		private AnimateOperation mRayAnim;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="bingoType">全滅タイプ</param>
		public GachaBingoEffectView( ImmutableGachaBingoModel.Type bingoType )
		{
			mBingoType     = bingoType;
			// Loaded from Resources by path. The same asset path is used by GachaBingoView, so
			// both views share one set of timings.
			mViewSettings = Resources.Load<GachaBingoViewSettings>( "GachaBingo/GachaBingoViewSettings" );

			AddChildren();
			Layout();
		}

		/// <summary>
		/// フェードインさせてエフェクトを開始する
		/// </summary>
		public IEnumerator Appear()
		{
			// 文字のフェードイン
			mTextMc.alpha = 0.0f;
			mTextMc.visible = true;
			// The text fade passes 0 as its third argument, while the overlay fade below passes
			// the text fade duration there.
			FadeIn( mTextMc, mViewSettings.effectTextFadeInDuration, 0, false, "linear" );
			// エフェクトのフェードイン
			mAsset_mc.alpha = 0.0f;
			mAsset_mc.visible = true;
			FadeIn( mAsset_mc, mViewSettings.effectFadeInDuration, mViewSettings.effectTextFadeInDuration, false, "linear" );
			// レイの回転開始
			UnityUtils.StartCoroutine( RotateRay() );
			// REACH plays one sound, and every other type (BINGO) plays the other.
			AudioManager.PlayAudioEvent( mBingoType == ImmutableGachaBingoModel.Type.REACH ? "sfx_sys072_s" : "sfx_sys073_s" );
			// 文字の表示待ち
			yield return UnityUtils.StartCoroutine( AddText() );
			// リーチの場合はフェードアウトさせる
			if ( mBingoType == ImmutableGachaBingoModel.Type.REACH )
			{
				// Both fade-outs reuse the text fade-in duration, and the wait below is the same
				// length, so Appear returns only once they have finished.
				FadeOut( mTextMc, mViewSettings.effectTextFadeInDuration, 0, false, "linear" );
				FadeOut( mAsset_mc, mViewSettings.effectTextFadeInDuration, 0, false, "linear" );
				yield return new WaitForSeconds( mViewSettings.effectTextFadeInDuration );
			}

			yield break;
		}

		public override void Destroy()
		{
			base.Destroy();

			// レイの回転を強制停止する
			if ( mRayAnim != null )	mRayAnim.Stop();
			// 星パーティクルを破棄する
			if ( mStarParticle != null )
			{
				// Object here is UnityEngine.Object, since System is not imported, so this
				// destroys the particle GameObject. The 3D layer is turned off only when a
				// particle was made, which mirrors AddChildren turning it on only for BINGO.
				Object.Destroy( mStarParticle );
				CameraHelper.Activate3Ds( false );
			}
			// 文字を消す
			if ( mTextMc != null )
			{
				// The text lives on the foreground stage, not in this container, so base.Destroy
				// does not remove it. It is taken off here and the foreground layer is turned off
				// again.
				CameraHelper.Foreground2DStage.removeChild( mTextMc );
				CameraHelper.ActivateForeground2D( false );
				mTextMc = null;
			}
		}

		/// <summary>
		/// 表示物を配置する
		/// </summary>
		private void AddChildren()
		{
			var bingoEffectMc = LinkageSWF.CreateMovieClip( LinkageSWF.GACHA_BINGO, "BingoEffect" );
			bingoEffectMc.visible = false;
			AddAsset( bingoEffectMc );
			mRayMc = AsMovieClip( bingoEffectMc, "Ray" );
			// Frame 2 is the BINGO artwork and frame 1 is used for every other type. The text clip
			// below follows the same rule.
			mRayMc.gotoAndStop( mBingoType == ImmutableGachaBingoModel.Type.BINGO ? 2 : 1 );
			mTextMc = LinkageSWF.CreateMovieClip( LinkageSWF.GACHA_BINGO, "BingoText" );
			mTextMc.visible = false;
			mTextMc.gotoAndStop( mBingoType == ImmutableGachaBingoModel.Type.BINGO ? 2 : 1 );
			// Added to the global foreground stage so it draws above other content. Destroy must
			// undo both this and the activation.
			CameraHelper.Foreground2DStage.addChild( mTextMc );
			CameraHelper.ActivateForeground2D( true );

			if ( mBingoType == ImmutableGachaBingoModel.Type.BINGO )
			{
				// エフェクト用の星パーティクルを放出する
				mStarParticle = ParticleFactory.CreateGachaBingoParticle( CameraHelper.Front3DLayer );
				CameraHelper.Activate3Ds( true );
			}
		}

		/// <summary>
		/// レイアウトを調整する
		/// </summary>
		protected override void Layout()
		{
			// オーバーレイと文字は画面の真ん中に配置する
			LayoutUtils.FitToStageWidth( mAsset_mc );
			LayoutUtils.FitToStageWidth( mTextMc );
			// Both clips are centred on the stage, so their artwork is expected to be drawn around
			// its own origin.
			mTextMc.x = mAsset_mc.x = LayoutUtils.STAGE_W * 0.5f;
			mTextMc.y = mAsset_mc.y = LayoutUtils.STAGE_H * 0.5f;
		}

		/// <summary>
		/// レイを回転する
		/// </summary>
		private IEnumerator RotateRay()
		{
			// One full turn from 0 to 360 degrees, with timing and repeats set by effectRayAnim.
			// The field is kept so Destroy can stop it.
			mRayAnim = new AnimateOperation( 0, 360, mViewSettings.effectRayAnim );

			while ( mRayAnim.keepWaiting )
			{
				mRayMc.rotation = mRayAnim.value;
				yield return null;
			}
		}

		/// <summary>
		/// 文字を表示する
		/// </summary>
		private IEnumerator AddText()
		{
			// Zooms the text from three times its fitted scale down to that scale. For example, if
			// FitToStageWidth left scaleX at 0.8, the text goes 2.4 → 0.8, and scaleY is forced to
			// match each frame.
			var textAnim = new AnimateOperation( mTextMc.scaleX * 3, mTextMc.scaleX, mViewSettings.effectTextAnim );
			while ( textAnim.keepWaiting )
			{
				mTextMc.scaleX = mTextMc.scaleY = textAnim.value;
				yield return null;
			}
		}
	}
}
