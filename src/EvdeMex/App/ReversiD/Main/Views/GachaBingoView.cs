/*
 * Drives the gacha bingo board: a grid of GachaBingoCell built from the model's reward and got
 * layouts, split into checked and unchecked lists. The board also holds a grand-prize thumbnail,
 * detail and close buttons, and a banner whose image arrives through ImageStore. Appear is the
 * main coroutine: it slides the board in and, when the model has a GotLocation other than -1, runs
 * a roulette over the unchecked cells that lands on that cell and pops its reward.
 * ShowGotLocation, ShowReach, ShowBingo and ShowCurrentGotLayout are separate steps for the caller
 * to run afterwards. Buttons start hidden and only appear through EnableButtons. Destroy tears
 * down the cells, buttons, banner and ImageStore subscription.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.utils;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Utils;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// ビンゴ画面に表示するUI
	/// </summary>
	public class GachaBingoView : AppDisplayObjectContainer
	{
		// 設定データ
		private ImmutableGachaBingoModel mBingo;
		// 表示設定
		private GachaBingoViewSettings mViewSettings;

		// ビンゴセル
		private GachaBingoCell[] mCells;
		// 獲得済みセル一覧
		private List<GachaBingoCell> mCheckedCells = new List<GachaBingoCell>();
		// 未獲得セル一覧
		private List<GachaBingoCell> mUncheckedCells = new List<GachaBingoCell>();

		// リーチラインアニメーション
		private AnimateOperation mReachLineBlinkAnim;
		// リーチライン
		private List<MovieClip> mReachLines = new List<MovieClip>();

		// 明細ボタン
		private UIButton mDetailButton;
		// 閉じるボタン
		private UIButton mCloseButton;

		// ビンゴ全滅報酬
		private RewardThumbnail mBingoRewardThumb;
		// バナーパーツ
		private MovieClip mBannerLayout;
		// バナー
		private Banner mBanner;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="bingo">ガチャビンゴモデル</param>
		/// <param name="bingoRewardItemSelectCallback">景品一覧（景品プレビューで使用）を表示するコールバック</param>
		public GachaBingoView( ImmutableGachaBingoModel bingo, Action bingoRewardItemSelectCallback )
		{
			mBingo = bingo;
			// Same settings resource as GachaBingoEffectView.
			mViewSettings = Resources.Load<GachaBingoViewSettings>( "GachaBingo/GachaBingoViewSettings" );

			AddChildren();
			AddBingoReward( bingoRewardItemSelectCallback );
			Layout();
			// Buttons and the grand-prize tap are off until the caller enables them, usually after
			// the animations.
			EnableButtons( false );
		}

		/// <summary>
		/// UIの中心のY座標を返す
		/// </summary>
		public float CenterY
		{
			// Cell 4 is the middle cell of a board three columns wide, which the 1/3/4 index steps
			// in ShowReach assume. The value is returned relative to the board's own y.
			get { return ( mCells[ 4 ].y - mAsset_mc.y ); }
		}

		/// <summary>
		/// 明細ボタンのセットアップを行う
		/// </summary>
		/// <param name="callback">明細ボタン押下時のコールバック</param>
		public void SetupDetailButton( Action<UIButton> callback )
		{
			mDetailButton.SetUp( callback, null );
		}

		/// <summary>
		/// 閉じるボタンのセットアップを行う
		/// </summary>
		/// <param name="callback">閉じるボタン押下時のコールバック</param>
		public void SetupCloseButton( Action<UIButton> callback )
		{
			mCloseButton.SetUp( callback, null );
		}

		/// <summary>
		/// ビンゴ画面を表示する
		/// </summary>
		public IEnumerator Appear()
		{
			var toY = mAsset_mc.y;
			// Moves the board to one board-height above the top, then animates it back to the y
			// that Layout chose.
			mAsset_mc.y = -mAsset_mc.height;
			mAsset_mc.visible = true;
			mAsset_mc.alpha = 0.0f;

			// 獲得済みのセルを点滅
			if ( mBingo.GotLocation > -1 )
			{
				foreach ( var cell in mCheckedCells )
				{
					UnityUtils.StartCoroutine( cell.Blink( mViewSettings.gotBlinkAnim ) );
				}
			}

			// フェードしながら移動
			FadeIn( mAsset_mc, mViewSettings.appearFadeInDuration, 0, false, "linear" );
			var appearAnim = new AnimateOperation( mAsset_mc.y, toY, mViewSettings.appearMoveAnim );
			while ( appearAnim.keepWaiting )
			{
				mAsset_mc.y = appearAnim.value;
				yield return null;
			}

			// 今回の獲得内容がなければ抜ける
			if ( mBingo.GotLocation == -1 )	yield break;

			// 待機
			yield return new WaitForSeconds( mViewSettings.waitDuration1 );

			// 未獲得セルを点滅
			foreach ( var cell in mUncheckedCells )
			{
				UnityUtils.StartCoroutine( cell.Blink( mViewSettings.ungotBlinkAnim ) );
			}

			// 次の処理まで待機
			yield return new WaitForSeconds( mViewSettings.ungotBlinkAnim.duration );
			yield return new WaitForSeconds( mViewSettings.waitDuration2 );

			// ルーレット演出
			yield return UnityUtils.StartCoroutine( Roulette() );

			// 選ばれたセル以外を減光して獲得位置を明示する
			yield return new WaitForSeconds( UnityEngine.Random.Range( mViewSettings.rouletteIntervalMax, mViewSettings.rouletteIntervalLast ) );
			GachaBingoCell targetCell = null;
			// Dims every unchecked cell except the got cell, which keeps whatever light state it
			// had.
			foreach ( var cell in mUncheckedCells )
			{
				if ( cell.index == mBingo.GotLocation ) targetCell = cell;
				else cell.SetLight( false );
			}
			
			// 獲得セルの点滅と光線、報酬の表示を実施
			AudioManager.PlayAudioEvent( "sfx_sys070" );
			// The target cell blinks fully first. Its ray then spins alongside while the reward
			// pop-up is awaited.
			yield return UnityUtils.StartCoroutine( targetCell.Blink( mViewSettings.attentionBlinkAnim ) );
			UnityUtils.StartCoroutine( targetCell.RotateRay( mViewSettings.attentionRayAnim ) );
			AudioManager.PlayAudioEvent( "sfx_sys071_s" );
			yield return UnityUtils.StartCoroutine( targetCell.PopupReward( mViewSettings.attentionRewardAnim ) );
			// 待機
			yield return new WaitForSeconds( mViewSettings.waitDuration3 );

			yield break;
		}

		/// <summary>
		/// ルーレットを演出する
		/// </summary>
		private IEnumerator Roulette()
		{
			// The roulette runs in two phases over the unchecked list: a fast phase that steps
			// every rouletteIntervalMin seconds until the random duration has run out and the
			// light sits on halfIndex, then lossTime slow steps at rouletteIntervalMax. This puts
			// the light exactly on targetIndex. For example, with 5 cells, target 3 and lossTime
			// 2: halfIndex is 1, the fast phase stops on 1, and the slow steps go to 2 then 3.
			var unGotCount = mUncheckedCells.Count;

			// 比較用変数とヘルパー変数
			var targetIndex = mUncheckedCells.IndexOf( mCells[ mBingo.GotLocation ] );
			// 調整値（75%の確率で一つ手前にずらす）
			if ( UnityEngine.Random.value < 0.75f )
			{
				// In three of four runs the aim is the cell just before the got cell, so the slow
				// phase stops one short of it.
				targetIndex = GetLoopIndex( targetIndex - 1, unGotCount );
			}
			// Used as a whole number of slow steps, so the settings are integers. Unity's integer
			// Random.Range leaves out the max.
			var lossTime = UnityEngine.Random.Range( mViewSettings.rouletteLossTimeMin,
																							 mViewSettings.rouletteLossTimeMax );
			var accum = 0.0f;

			// アニメーション
			var halfIndex = GetLoopIndex( targetIndex - lossTime, unGotCount );
			// Starts on the last index, so the first step lights cell 0.
			var index = GetLoopIndex( -1, unGotCount );
			var duration = UnityEngine.Random.Range( mViewSettings.rouletteDurationMin, mViewSettings.rouletteDurationMax );
			// Both conditions must hold to leave, so the fast phase can go past its duration until
			// the light reaches halfIndex.
			while ( duration > 0.0f || index != halfIndex )
			{
				if ( accum > mViewSettings.rouletteIntervalMin )
				{
					// セルを切り替える
					mUncheckedCells[ index ].SetLight( false );
					index = GetLoopIndex( index + 1, unGotCount );
					mUncheckedCells[ index ].SetLight( true );

					// SE
					accum = 0.0f;
					AudioManager.PlayAudioEvent( "sfx_sys070" );
				}

				else
				{
					// Time passes only on frames that do not step, so each step costs just over
					// one interval plus a frame.
					accum += Time.deltaTime;
				}

				duration -= Time.deltaTime;
				yield return null;
			}

			// ゆっくりになる
			var time = 0;
			while ( time < lossTime )
			{
				if ( accum > mViewSettings.rouletteIntervalMax )
				{
					// セルを切り替える
					mUncheckedCells[ index ].SetLight( false );
					index = GetLoopIndex( index + 1, unGotCount );
					mUncheckedCells[ index ].SetLight( true );

					// SE
					accum = 0.0f;
					++time;
					AudioManager.PlayAudioEvent( "sfx_sys070" );
				}

				else
				{
					accum += Time.deltaTime;
				}

				yield return null;
			}

			yield break;
		}

		/// <summary>
		/// 値をループさせる
		/// </summary>
		/// <param name="index">生の値</param>
		/// <param name="count">ループの最大値+1</param>
		/// <returns>ループさせた値</returns>
		private static int GetLoopIndex( int index, int count )
		{
			// C# % keeps the sign of the left side, so -1 % 5 is -1, and adding count makes it 4.
			var value = index % count;
			if ( value < 0 ) value += count;
			return value;
		}

		/// <summary>
		/// 今回の獲得位置を表示する
		/// </summary>
		public IEnumerator ShowGotLocation()
		{
			// Needs a GotLocation other than -1; it indexes mCells directly.
			var cell = mCells[ mBingo.GotLocation ];

			// 全ての獲得済みの点灯
			foreach ( var item in mCheckedCells )
			{
				item.SetLight( true );
			}

			// Undoes what Appear left on the got cell (ray, light and reward) before the
			// check-mark animation plays on it.
			cell.HideRay();			// 光線を片づける
			cell.SetLight( false );	// 減光
			cell.HideReward();		// 景品を消す

			AudioManager.PlayAudioEvent( "sfx_sys074_s" );
			yield return UnityUtils.StartCoroutine( mCells[ mBingo.GotLocation ].AddCheck( mViewSettings.addCheckAnim ) );
		}

		/// <summary>
		/// リーチを表示する
		/// </summary>
		public IEnumerator ShowReach()
		{
			// リーチ列表示用のムービークリップを作成する
			foreach ( var line in mBingo.GetReachLines() )
			{
				var type = string.Empty;
				var flipFlag = false;

				// Only the first two indices decide the direction: step 1 is a row, 3 a column, 4
				// the down-right diagonal, and any other step (2) the other diagonal. The shared
				// "D" clip is mirrored for the down-right case.
				var diff = line[ 1 ] - line[ 0 ];
				// 横
				if ( diff == 1 ) type = "H";
				// 縦
				else if ( diff == 3 ) type = "V";
				// ナナメ左上から右下
				else if ( diff == 4 )
				{
					type = "D";
					flipFlag = true;
				}
				// ナナメ右上から左下
				else
				{
					type = "D";
				}

				var lineMc = LinkageSWF.CreateMovieClip( LinkageSWF.GACHA_BINGO, "Reach" + type );
				mAsset_mc.addChild( lineMc );
				// The line clip is placed on the line's second cell and starts fully transparent,
				// so nothing shows until BlinkReachLines fades it.
				lineMc.x = mCells[ line[ 1 ] ].x;
				lineMc.y = mCells[ line[ 1 ] ].y;
				if ( flipFlag ) lineMc.scaleX = -lineMc.scaleX;
				lineMc.alpha = 0.0f;
				mReachLines.Add( lineMc );
			}

			yield return UnityUtils.StartCoroutine( BlinkReachLines( mViewSettings.bingoBlinkAnim ) );
		}

		/// <summary>
		/// 全てのリーチラインを点滅させる
		/// </summary>
		/// <param name="animSettings">明滅設定</param>
		private IEnumerator BlinkReachLines( AnimateOperation.Settings animSettings )
		{
			// Returns at once if no reach lines were built, so calling this before ShowReach does
			// nothing.
			if ( mReachLines.Count == 0 )	yield break;

			// Kept in a field so Destroy can stop a blink still running. A new call replaces the
			// reference to any earlier one.
			mReachLineBlinkAnim = new AnimateOperation( 0, 1, animSettings );
			while ( mReachLineBlinkAnim.keepWaiting )
			{
				foreach ( var line in mReachLines )
				{
					line.alpha = mReachLineBlinkAnim.value;
				}
				yield return null;
			}
		}

		/// <summary>
		/// 全滅の縦横斜め行を点滅する
		/// </summary>
		public IEnumerator ShowBingo()
		{
			// 全ての列を明滅させる
			foreach ( var layout in mBingo.GetBingoLayout() )
			{
				UnityUtils.StartCoroutine( mCells[ layout ].BingoBlink( mViewSettings.bingoBlinkAnim ) );
			}

			// 処理が終わるまで待機
			yield return new WaitForSeconds( mViewSettings.bingoBlinkAnim.duration );
		}

		/// <summary>
		/// 現在の獲得状況で光らせる
		/// </summary>
		public void ShowCurrentGotLayout()
		{
			// 獲得済みセルを光らせる
			var targets = new List<GachaBingoCell>( mCheckedCells );
			if ( mBingo.GotLocation > -1 ) targets.Add( mCells[ mBingo.GotLocation ] );
			foreach ( var cell in targets )
			{
				UnityUtils.StartCoroutine( cell.Blink( mViewSettings.gotBlinkAnim ) );
			}

			// リーチラインを光らせる
			UnityUtils.StartCoroutine( BlinkReachLines( mViewSettings.gotBlinkAnim ) );
		}

		/// <summary>
		/// ボタン操作の有効切り替え
		/// </summary>
		/// <param name="state">有効か否か</param>
		public void EnableButtons( bool state )
		{
			mDetailButton.Visible = state;
			mCloseButton.Visible = state;
			mBingoRewardThumb.ButtonEnabled = state;
		}

		public override void Destroy()
		{
			// ビンゴセルを破棄する
			foreach ( var cell in mCells )
			{
				cell.Destroy();
			}
			mCells = null;
			mCheckedCells = null;
			mUncheckedCells = null;

			// リーチ配列の破棄
			if ( mReachLineBlinkAnim != null )	mReachLineBlinkAnim.Stop();
			mReachLines = null;

			// バナー画像の取得イベントを解除してバナーを破棄する
			ImageStore.Instance.ImageStoreEvent -= OnImageStore;

			mBanner.Destroy();
			mBanner = null;

			// BTNを消す
			mDetailButton.Destroy();
			mDetailButton = null;
			mCloseButton.Destroy();
			mCloseButton = null;

			// ビンゴ全滅報酬を破棄する
			mBingoRewardThumb.Destroy();
			mBingoRewardThumb = null;

			// 子表示物を破棄
			mAsset_mc.removeAllChildren();

			base.Destroy();
		}

		/// <summary>
		/// 表示物を配置する
		/// </summary>
		private void AddChildren()
		{
			var bingoBoardMc = LinkageSWF.CreateMovieClip( LinkageSWF.GACHA_BINGO, "BingoBoard" );
			// The board clip must have Cell_0 to Cell_n-1 for every entry of RewardLayout, and
			// GotLayout must be at least as long.
			var cellCount = mBingo.RewardLayout.Count;

			mCells = new GachaBingoCell[ cellCount ];
			for ( var i = 0; i < cellCount; ++i )
			{
				var isGot = mBingo.GotLayout[ i ] > 0;
				var cellMc = AsMovieClip( bingoBoardMc, "Cell_" + i );
				var cell = new GachaBingoCell( i, cellMc );
				cell.CreateCell( isGot );
				if ( isGot )
				{
					mCheckedCells.Add( cell );
				}
				else
				{
					mUncheckedCells.Add( cell );
				}
				mCells[ i ] = cell;
			}

			// 今回の獲得位置がある場合は光線を表示し、未獲得セルには報酬を表示する。
			var got = mBingo.GotLocation;
			if ( got > -1 )
			{
				// Only the winning cell gets a ray; it is shown later in Appear.
				mCells[ got ].CreateRay();
			}
			foreach ( var cell in mUncheckedCells )
			{
				var reward = new RewardThumbnail( true, false );
				reward.Update( mBingo.RewardLayout[ cell.index ] );
				// Only unchecked cells show a reward, taken from the clip's matching Reward_i
				// marker.
				cell.SetReward( reward, AsMovieClip( bingoBoardMc, "Reward_" + cell.index ) );
			}

			// 明細ボタンと閉じるボタン
			mDetailButton = new UIButton( AsMovieClip( bingoBoardMc, "BtnDetail" ) );
			mCloseButton = new UIButton( AsMovieClip( bingoBoardMc, "BtnClose" ) );

			// バナー
			mBanner = new Banner( mBingo.Banner2URL, 0.2f );
			bingoBoardMc.addChild( mBanner );
			mBannerLayout = AsMovieClip( bingoBoardMc, "Banner" );
			mBanner.x = mBannerLayout.x;
			mBanner.y = mBannerLayout.y;
			mBanner.ShowIndicator( mBannerLayout.width * 0.5F, mBannerLayout.height * 0.5F );

			// Subscribes first and then asks for the image at once. UpdateBanner ignores a null
			// material, so whichever source delivers a material first sets it.
			ImageStore.Instance.ImageStoreEvent += OnImageStore;
			UpdateBanner( ImageStore.Instance.GetImage( mBanner.BannerURL ) );

			// 初期設定
			bingoBoardMc.visible = false;

			AddAsset( bingoBoardMc );
		}

		/// <summary>
		/// ビンゴ全滅報酬を配置する
		/// </summary>
		private void AddBingoReward( Action bingoRewardItemSelectCallback )
		{
			// カードの場合は詳細ボタンが有効、且つ枠も表示する。
			var isCard = (mBingo.BingoReward.Type == RewardType.CARD);
			var isGachaTicket = (mBingo.BingoReward.Type == RewardType.GACHA_TICKET);

			// Card and gacha-ticket prizes get the select callback; any other type gets null and a
			// different first flag.
			mBingoRewardThumb = new RewardThumbnail( !isCard && !isGachaTicket, isCard, false, (isCard || isGachaTicket) ? bingoRewardItemSelectCallback : null );
			mBingoRewardThumb.CardSort = CardSort.RARITY;
			mBingoRewardThumb.Update( mBingo.BingoReward );
			mAsset_mc.addChild( mBingoRewardThumb );

			// The BingoReward clip only marks a position; the thumbnail copies its x and y and is
			// drawn 10% larger.
			var movie = AsMovieClip( mAsset_mc, "BingoReward" );
			mBingoRewardThumb.x = movie.x;
			mBingoRewardThumb.y = movie.y;
			mBingoRewardThumb.scaleX = mBingoRewardThumb.scaleY = 1.1f;
		}

		/// <summary>
		/// レイアウトを調整する
		/// </summary>
		protected override void Layout()
		{
			LayoutUtils.ScaleToStageScale( mAsset_mc );
			// Centres the scaled board. Appear slides in to this y.
			mAsset_mc.x = ( LayoutUtils.STAGE_W - mAsset_mc.width ) * 0.5f;
			mAsset_mc.y = ( LayoutUtils.STAGE_H - mAsset_mc.height ) * 0.5f;
		}

		/// <summary>
		/// バナー画像を取得した
		/// </summary>
		/// <param name="sender">イベント発行者</param>
		/// <param name="args">引数</param>
		private void OnImageStore( object sender, ImageStoreEventArgs args )
		{
			// ImageStore raises this for every image it loads, so only this banner's URL is
			// handled.
			if ( args.Url != mBanner.BannerURL ) return;
			UpdateBanner( args.Mat );
		}

		/// <summary>
		/// バナーを更新する
		/// </summary>
		/// <param name="mat">バナーマテリアル</param>
		private void UpdateBanner( Material mat )
		{
			if ( mat == null )	return;

			mBanner.SetMaterial( mat );
			mBanner.width = mBannerLayout.width;
			mBanner.height = mBannerLayout.height;
		}
	}
}
