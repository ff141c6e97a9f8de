/*
 * Builds and runs a card detail screen: a tribe-specific background holding a character image,
 * with a header and footer that show the card's data. The constructor builds the display tree
 * once, and each Show fills it for one card. Show then runs a serial routine that slides the
 * screen up, refreshes the header and footer, loads and fades in the character, and finally calls
 * the animation callback. Reset and Destroy undo Show and stop that routine. A long press on the
 * background switches the footer between current and maximum-level stats.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;

namespace EvdeMex.App.ReversiD.Main.Views
{
	#region CardDetailView

	/// <summary>
	/// カード詳細画面
	/// 
	/// Detail_mc ← CardDetailView.cs
	/// </summary>
	public class CardDetailView : AppDisplayObjectContainer
	{
		// キャラ画像テクスチャのサイズ
		private const float CHARACTER_TEXTURE_SIZE = 881f;
		// キャラ画像x座標
		private const float CHARACTER_POSITION_X = 485f;
		// キャラ画像y座標
		private const float CHARACTER_POSITION_Y = 161f;

		// 詳細画面での利用目的
		private Controllers.CardDetailType mDetailType;
		// カード最大解放レベル表示
		private bool mIsMaxDisplayMode;
		// カードデータ
		private ImmutableCardModel mCard;
		// 特殊効果情報
		private CardSpecialInfo mSpecialInfo;
		// 守護申請
		private Action mProtectCallback;
		// 画面閉じる
		private Action mCloseCallback;
		// ボイス再生
		private Action mVoicePlayCallback;
		// キャラクター読込
		private Action mLoadCharacterCallback;
		// アニメーション
		private Action mAnimatedCallback;
        // 詳細画面描画関連
        private Routine mShowRoutine;
		// 詳細画面背景コンテナ
		private MovieClip mBgContainer_mc;
		// 詳細画面部分
		private MovieClip mDetailBg_mc;
		// 詳細画面部分(全種類)
		private List<MovieClip> mDetailBgs;
		// キャラ画像
		private CharacterView mCharacter_mc;
		// ロック画面
		private BackgroundView mLockBg_mc;
		// ローディング
		private ActivityIndicator mIndicator_mc;

		#region public

		/// <summary>
		/// Initialize
		/// </summary>
		public CardDetailView() : base()
		{
			// Order matters: the asset and the background container must exist before InitButton
			// attaches the button to the container, and Header and Footer must exist before Layout
			// scales them.
			AddChildren();
			InitButton();
			Layout();
		}

		/// <summary>
		/// ヘッダー
		/// </summary>
		public CardDetailViewHeader Header { get; private set; }
		/// <summary>
		/// フッター
		/// </summary>
		public CardDetailViewFooter Footer { get; private set; }

		/// <summary>
		/// Unlike Reset, this also removes the lock background, header, footer and indicator.
		/// Stopping the routine keeps its pending steps from touching removed children.
		/// </summary>
		public override void Destroy()
		{
			RemoveLockBg();
			RemoveHeaderFooter();
			RemoveDetailBg();
			RemoveIndicator();
			mProtectCallback = null;
			mCloseCallback = null;
			mLoadCharacterCallback = null;
			mVoicePlayCallback = null;
			mAnimatedCallback = null;
			mDetailBgs = null;
            UnityUtils.StopCoroutine(mShowRoutine);
			base.Destroy();
		}

		/// <summary>
		/// Reset
		/// </summary>
		public void Reset()
		{
			// Clears per-card state so Show can be called again. The lock background and indicator
			// stay in place for the next card.
			Header.Reset();
			Footer.Reset();
			RemoveDetailBg();
			mProtectCallback = null;
			mCloseCallback = null;
			mLoadCharacterCallback = null;
			mVoicePlayCallback = null;
			mAnimatedCallback = null;
			UnityUtils.StopCoroutine(mShowRoutine);
		}

		/// <summary>
		/// Show
		/// </summary>
		public void Show(Controllers.CardDetailType detailType, ImmutableCardModel card, CardSpecialInfo specialInfo, bool editable, bool isSummmonedCard,
			Action protectCallback, Action closeCallback, Action loadCharacterCallback, Action voicePlayCallback, Action animatedCallback)
		{
			mDetailType = detailType;
			// REFERENCE views start in maximum-level mode and stay there. Other types start in
			// current-level mode, which the long press toggles.
			mIsMaxDisplayMode = mDetailType == Controllers.CardDetailType.REFERENCE;
			mCard = card;
			mSpecialInfo = specialInfo;
			mProtectCallback = protectCallback;
			mCloseCallback = closeCallback;
			mLoadCharacterCallback = loadCharacterCallback;
			mVoicePlayCallback = voicePlayCallback;
			mAnimatedCallback = animatedCallback;
            // 初回表示対応
            mAsset_mc.hasClipRect = true;
            // AddDetailBg must run before AddCharacter, which parents the character to the chosen
            // background, and before ResizeDetailBg, which scales that background.
            AddDetailBg();
            AddCharacter();
			AddIndicator();
			ResizeDetailBg();
			Header.SetCard(mCard);
			Footer.SetCard(mCard, mSpecialInfo, editable, isSummmonedCard, mIsMaxDisplayMode);

            // Cancels any sequence left from an earlier Show before starting a new one, so two
            // sequences never animate the same children.
            UnityUtils.StopCoroutine(mShowRoutine);
            mShowRoutine = Routine.Serial(
				Slide(),
				Routine.Func(() => {
                    // 初回表示対応
                    mAsset_mc.hasClipRect = false;
					// This step runs only after the slide, so clipping to the stage rect set in
					// Layout is on only while the screen moves up from below the stage.
					Header.UpdateDisplay();
					Footer.UpdateDisplay(mIsMaxDisplayMode);
				}),
				ShowCharacter(),
				Routine.Func(() => {
					// The field is cleared after the call, so it fires at most once per Show.
					if (mAnimatedCallback != null)
					{
						mAnimatedCallback();
						mAnimatedCallback = null;
					}
				})
			);
			UnityUtils.StartCoroutine(mShowRoutine);
		}

		/// <summary>
		/// 登場アニメーション
		/// </summary>
		private IEnumerator Slide()
		{
			// アニメーション中フラグ
			var animating = true;
			// 画面下部に待機させて表示
			mAsset_mc.y = mAsset_mc.height * 0.85f;
			// アニメーション
			MoveTo(mAsset_mc, 0, 0, 0.15f, 0, false, "easeOutExpo")
				.OnComplete(() => 
				{
					// The tween reports completion through this flag. The loop below polls it
					// every frame, so the serial routine moves on only after the 0.15-second move
					// ends.
					animating = false;
				});
			// 完了まで待機
			while (animating)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Show CharacterBg
		/// </summary>
		private IEnumerator ShowCharacter()
		{
			// 待機フラグ
			var waiting = true;
			// キャラクターがなければ終了
			if (mCharacter_mc == null)
			{
				// Ending here also skips mLoadCharacterCallback.
				yield break;
			}
			// ローディング開始
			mIndicator_mc.StartAnimation();
			// 未使用アセットを解放（メモリ不足対策）
			yield return STResources.UnloadUnusedAssets();
			// キャラクター取得待機
			yield return UnityUtils.StartCoroutine(mCharacter_mc.Show(mCard.AssetId, true));
			// ローディング終了
			mIndicator_mc.StopAnimation();
			// フェードイン
			mCharacter_mc.width = CHARACTER_TEXTURE_SIZE;
			// The character is sized to the 881 texture size after loading, matching the square
			// that ResizeDetailBg assumes when it scales the background.
			mCharacter_mc.height = CHARACTER_TEXTURE_SIZE;
			FadeIn(mCharacter_mc, 0.2f, 0, false, "linear")
				.OnComplete(() => 
				{
					waiting = false;
				});
			// 完了まで待機
			while (waiting)
			{
				yield return null;
			}
			// キャラクター読込後に呼び出し元処理があれば呼出
			if (mLoadCharacterCallback != null)
			{
				// Unlike mAnimatedCallback, this callback is not cleared after it runs.
				mLoadCharacterCallback();
			}
		}

        /// <summary>
        /// レイアウト
        /// </summary>
        protected override void Layout()
        {
			// ヘッダー
			LayoutUtils.FitToStageWidth(Header);
			// フッター
			var footerScaleX = Footer.width / 1024f;
			// The ratio is taken before fitting. A footer wider than 1024, e.g. 1100 (ratio about
			// 1.074), gets its fitted scale multiplied by that ratio once more.
			LayoutUtils.FitToStageWidth(Footer);
			if (footerScaleX > 1)
			{
				// 画面幅に収まらない場合は実サイズ縮小時に合わせて補正
				Scale(Footer, Footer.scaleX * footerScaleX);
			}
			// Anchors the footer to the stage bottom using its scaled height.
			Footer.y = LayoutUtils.STAGE_H - Footer.height;
            // 初回表示対応
			mAsset_mc.clipRect = new Rect(0f, 0f, LayoutUtils.STAGE_W, LayoutUtils.STAGE_H);
			// その他、デフォルトの調整
			base.Layout();
		}

		/// <summary>
		/// 詳細スキルエリアのサイズ変更
		/// </summary>
		private void ResizeDetailBg()
		{
			// 127 and 707 are fixed header and footer heights multiplied by each part's scaleX.
			// AddIndicator uses the same figures.
			var headerH = 127 * Header.scaleX;
			var footerH = 707 * Footer.scaleX;
			var contentRect = LayoutUtils.CalculateContentRect(headerH, footerH);
			// コンテンツ表示可能エリアからキャラ画像テクスチャのサイズ縮小率
			var scale = contentRect.height / CHARACTER_TEXTURE_SIZE;
			// 表示エリアよりやや小さくする
			scale *= 0.93f;
			// 詳細画像サイズ調整
			Scale(mDetailBg_mc, scale);
			// 幅がオーバーする場合、幅で合わせ直し
			var height = CHARACTER_TEXTURE_SIZE * scale;
			// The texture is square, so its scaled height is also its width. If that exceeds the
			// content width, the scale is refit to the width with a 0.95 margin. Example: content
			// 1000 high and 900 wide gives 1000/881*0.93 ≈ 1.056 and a height of ≈ 930, which is
			// over 900, so the scale becomes 900/881*0.95 ≈ 0.970.
			if (height > contentRect.width)
			{
				scale = contentRect.width / CHARACTER_TEXTURE_SIZE;
				scale *= 0.95f;
				Scale(mDetailBg_mc, scale);
			}
			height = CHARACTER_TEXTURE_SIZE * scale;
			// ヘッダー、フッター考慮して余白調整
			var space = (contentRect.height - height) * 0.5f;
			// The character sits 161 units down inside the background, so subtracting 161*scale
			// puts its top at the content top plus half the leftover height. In the example, space
			// = (1000 - 855)/2 ≈ 72.
			mDetailBg_mc.y = contentRect.y - CHARACTER_POSITION_Y * scale + space;
			// 常に横中央
			mDetailBg_mc.x = (LayoutUtils.STAGE_W - mDetailBg_mc.width) * 0.5f;
		}

		#endregion

		#region private

		/// <summary>
		/// 子供
		/// </summary>
		private void AddChildren()
		{
			AddLockBg();
			// Layering: the lock background goes under everything in this container. Inside the
			// asset, the black background is inserted at index 0 after the background container,
			// so it ends up beneath it, while the header and footer stay on top.
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_DETAIL, "CardDetailView"));
			AddHeader();
			AddFooter();
			mBgContainer_mc = new MovieClip();
			mAsset_mc.addChildAt(mBgContainer_mc, 0);
			mAsset_mc.addChildAt(new BackgroundView(BackgroundStyle.BLACK, 1f, true), 0);
			mDetailBgs = new List<MovieClip>();
			// The three tribe backgrounds are built once and reused across Show calls. AddDetailBg
			// picks one by (int)Tribe - 1, so this add order must follow the Tribe values.
			mDetailBgs.Add(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_DETAIL_BG, Tribe.GOD.ToString()));
			mDetailBgs.Add(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_DETAIL_BG, Tribe.DEMON.ToString()));
			mDetailBgs.Add(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_DETAIL_BG, Tribe.DRAGON.ToString()));
			var bg = new BackgroundView(BackgroundStyle.DEBUG, 0f, true);
			mBgContainer_mc.addChild(bg);
		}

		/// <summary>
		/// 閲覧用のインジケータを追加
		/// </summary>
		private void AddIndicator()
		{
			// 一つだけ表示する
			if (mIndicator_mc == null)
			{
				// Created only on the first Show. Later calls keep its position and only stop any
				// running animation.
				mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.LOADING);
				mAsset_mc.addChild(mIndicator_mc);
				Scale(mIndicator_mc, LayoutUtils.MIN_SCALE);
				mIndicator_mc.x = LayoutUtils.STAGE_W * 0.5f;
				// コンテンツ表示可能エリア
				var headerH = 127 * Header.scaleX;
				var footerH = 707 * Footer.scaleX;
				// Centers it vertically between the header and footer. Example: stage 2000, header
				// 127 and footer 707 at scale 1 gives 1166/2 + 127 = 710.
				var height = LayoutUtils.STAGE_H - headerH - footerH;
				mIndicator_mc.y = height * 0.5f + headerH;
			}
			mIndicator_mc.StopAnimation();
		}

		/// <summary>
		/// インジケータを削除
		/// </summary>
		private void RemoveIndicator()
		{
			if (mIndicator_mc != null)
			{
				mIndicator_mc.Destroy();
				mAsset_mc.removeChild(mIndicator_mc);
				mIndicator_mc = null;
			}
		}

		/// <summary>
        /// ロック背景を追加
        /// </summary>
        private void AddLockBg()
        {
            RemoveLockBg();
            // Calling RemoveLockBg first means only one lock background exists even if this runs
            // again.
            mLockBg_mc = new BackgroundView(0f, true);
            base.addChildAt(mLockBg_mc, 0);
        }

        /// <summary>
        /// ロック背景を削除
        /// </summary>
        private void RemoveLockBg()
        {
            if (mLockBg_mc != null)
            {
                mLockBg_mc.Destroy();
                base.removeChild(mLockBg_mc);
                mLockBg_mc = null;
            }
        }

        /// <summary>
		/// 詳細スキルエリアを追加
		/// </summary>
		private void AddDetailBg()
		{
			RemoveDetailBg();
			// Tribe value 1 selects index 0, the GOD clip. A value outside 1 to 3 would throw
			// ArgumentOutOfRangeException.
			mDetailBg_mc = mDetailBgs[(int)mCard.Tribe - 1];
			mBgContainer_mc.addChildAt(mDetailBg_mc, 0);
		}

		/// <summary>
		/// キャラクター領域を追加
		/// </summary>
		private void AddCharacter()
		{
			mCharacter_mc = new CharacterView();
			mCharacter_mc.x = CHARACTER_POSITION_X;
			mCharacter_mc.y = CHARACTER_POSITION_Y;
			// As a child of the tribe background, the character moves and scales with it and is
			// removed through RemoveCharacter along with it.
			mDetailBg_mc.addChild(mCharacter_mc);
		}

		/// <summary>
		/// 詳細スキルエリアを削除
		/// </summary>
		private void RemoveDetailBg()
        {
			if (mDetailBg_mc != null)
			{
				// RemoveCharacter needs a character here, which Show provides by calling
				// AddCharacter right after AddDetailBg. The background clip itself stays in
				// mDetailBgs for reuse.
				RemoveCharacter();
				mBgContainer_mc.removeChild(mDetailBg_mc);
				mDetailBg_mc = null;
			}
		}

		/// <summary>
		/// ヘッダー/フッターを削除
		/// </summary>
		private void RemoveHeaderFooter()
		{
			if (Header != null)
			{
				Header.Destroy();
				// The header and footer are children of mAsset_mc and are reached here through
				// their parent.
				Header.parent.removeChild(Header);
			}
			if (Footer != null)
			{
				Footer.Destroy();
				Footer.parent.removeChild(Footer);
			}
		}

		/// <summary>
		/// キャラクターを削除
		/// </summary>
		private void RemoveCharacter()
		{
			mCharacter_mc.Destroy();
			mDetailBg_mc.removeChild(mCharacter_mc);
			mCharacter_mc = null;
		}

		/// <summary>
		/// ヘッダー追加
		/// </summary>
		private void AddHeader()
		{
			var asset = AsMovieClip(mAsset_mc, "header_mc");
			Header = new CardDetailViewHeader(asset);
			mAsset_mc.addChild(Header);
		}

		/// <summary>
		/// フッター追加
		/// </summary>
		private void AddFooter()
		{
			var asset = AsMovieClip(mAsset_mc, "footer_mc");
			Footer = new CardDetailViewFooter(
				asset,
				() => // 守護申請
				{
					if (mProtectCallback != null)
					{
						mProtectCallback();
					}
				},
				() => // ボイス再生
				{
					if (mVoicePlayCallback != null)
					{
						mVoicePlayCallback();
					}
				}
			);
			mAsset_mc.addChild(Footer);
		}

		/// <summary>
		/// ボタン初期化
		/// </summary>
		private void InitButton()
		{
			// 詳細バックボタン
			var close = new UIButton(mBgContainer_mc, (sender) =>
			{
				// 長押しで最大モードの表示を見る
				if (sender.IsLongTouch)
				{
					// 参照用は変更なし
					if (mIsMaxDisplayMode == true)
					{
						// In max mode, which includes every REFERENCE view, a long press does
						// nothing. Otherwise it switches to max mode, and the MOUSE_UP handler
						// below switches back on release.
						return;
					}
					// ステータスパネル表示切替
					ChangeMaxDisplayMode();
				}
				else if (mCloseCallback != null)
				{
					// A short tap closes the screen through the caller's callback.
					mCloseCallback();
				}
			});
			close.SeClickEnabled = "sfx_sys004";
			close.SeLongTouch = string.Empty;
			close.EnabledFrame = false;
			close.EnabledLongTouch = true;
			close.PressedColor = UnityEngine.Color.white;
			// 長押し後ボタンから指を離した時
			mBgContainer_mc.addEventListener(MouseEvent.MOUSE_UP, (e) =>
			{
				// 参照用はここでは変更なし
				if (mDetailType == Controllers.CardDetailType.REFERENCE)
				{
					// Non-REFERENCE views leave max mode as soon as the finger lifts, so max-level
					// stats show only while the press is held. A short tap lifts with max mode
					// already off and changes nothing.
					return;
				}
                // ステータスパネル表示切替
                if (mIsMaxDisplayMode == true)
                {
                    ChangeMaxDisplayMode();
                }
			});
		}

		/// <summary>
		/// 最大モード表示切替
		/// </summary>
		private void ChangeMaxDisplayMode()
		{
			// The footer is told the new state on every toggle.
			mIsMaxDisplayMode = !mIsMaxDisplayMode;
			Footer.ChangeMaxDisplayMode(mIsMaxDisplayMode);
		}

		#endregion
	}

	#endregion
}
