/*
 * Base view for one period of a cup schedule. A subclass constructor sets mDisplayCupTitlId and
 * then calls Build. Build runs AddChildren, which creates the subclass asset through the abstract
 * CreateAsset. It then runs Layout, which scales and centres that asset against a 1024-wide
 * design. Last, AddScrollView wraps the asset in a vertical scroll view. The deck, detail,
 * start-battle and score/ranking actions reach the caller through callbacks stored by the
 * Set*Callback methods. Each button handler reads its field at tap time, so callbacks can be set
 * before or after the buttons exist. Destroy removes the scroll view, plate and buttons, and
 * clears every callback, before the base teardown.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Views;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Models;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.UIControls;

    using pumpkin.display;
    using pumpkin.swf;

    using System;

    using UnityEngine;

    /// <summary>
    /// カップ期間別の抽象クラス
    /// </summary>
    public abstract class AbstractCupTermView : AppDisplayObjectContainer
    {
        /// <summary>
        /// 期間
        /// </summary>
        protected BattleScheduleTerm mTerm;

        /// <summary>
        /// カップ情報
        /// </summary>
        protected CupInfoModel mCupInfo;

        /// <summary>
        /// 表示するカップタイトルId 
        /// </summary>
        protected CupTitleId mDisplayCupTitlId;

        /// <summary>
        /// 拡縮倍率 (デフォルトが 1024 なのでそれを基準にする)
        /// </summary>
        protected float mResizedScale;

        /// <summary>
        /// 表示範囲
        /// </summary>
        protected Rect mContentRect;

        /// <summary>
        /// スコア・ランキングボタンのコールバック
        /// </summary>
        protected System.Action mTop100Callback;

        /// <summary>
        /// デッキボタンのコールバック
        /// </summary>
        private System.Action mDeckCallback;

        /// <summary>
        /// バトル開始のコールバック
        /// </summary>
        private System.Action mStartBattleCallback;

        /// <summary>
        /// 詳細ボタンのコールバック
        /// </summary>
        private System.Action mDetailtCallback;

        /// <summary>
        /// デッキボタン
        /// </summary>
        private UIShiftDownButton mDeckButton;

        /// <summary>
        /// 詳細ボタン
        /// </summary>
        private UIShiftDownButton mDetailButton;

        /// <summary>
        /// スクロールビュー
        /// </summary>
        private ScrollView mScrollView_mc;

        /// <summary>
        /// プレート
        /// </summary>
        private CupProgressPlate mPlate_mc;

        /// <summary>
        /// コンストラクタ (バトル開催以外用)
        /// </summary>
        /// <param name="rect">矩形</param>
        /// <param name="term">スケジュール期間</param>
        /// <param name="info">カップ情報</param>
        public AbstractCupTermView(Rect rect, BattleScheduleTerm term, CupInfoModel info)
        {
            mContentRect = rect;
            // Scale relative to the 1024-wide design; for example, a 768-wide rect gives 0.75.
            // Layout and the scroll-view margin both use this value.
            mResizedScale = mContentRect.width / 1024.0f;

            mTerm = term;
            mCupInfo = info;
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy()
        {
            // Teardown order is scroll view, plate, then buttons and callbacks, and only then the
            // base container.
            RemoveScrollView();
            RemovePlate();

            DestroyButtons();

            base.Destroy();
        }

        /// <summary>
        /// デッキボタンのコールバック
        /// </summary>
        /// <param name="callback">コールバック</param>
        public void SetDeckCallback(System.Action callback)
        {
            mDeckCallback = callback;
        }

        /// <summary>
        /// バトル開始ボタンのコールバック
        /// </summary>
        /// <param name="callback">コールバック</param>
        public void SetStartBattleCallback(System.Action callback)
        {
            mStartBattleCallback = callback;
        }

        /// <summary>
        /// 詳細ボタンのコールバック
        /// </summary>
        /// <param name="callback">コールバック</param>
        public void SetDetailCallback(System.Action callback)
        {
            mDetailtCallback = callback;
        }

        /// <summary>
        /// スコア・ランキングボタンのコールバック
        /// </summary>
        /// <param name="callback">コールバック</param>
        public void SetTop100Callback(System.Action callback)
        {
            mTop100Callback = callback;
        }

        /// <summary>
        /// アニメーションを開始させる
        /// </summary>
        /// <param name="animated">アニメーションさせるか</param>
        public virtual void StartAnimation(bool animated)
        {
            // The plate exists only if the subclass called AddPlate, so this does nothing
            // otherwise.
            if (mPlate_mc != null)
            {
                mPlate_mc.StartAnimation(animated);
            }
        }

        /// <summary>
        /// バトル回数の吹き出しを表示する
        /// </summary>
        /// <param name="date"></param>
        /// <param name="battlecount"></param>
        /// <param name="term"></param>
        public virtual void ShowBattleCountBaloon(int date, int battlecount, BattleScheduleTerm term)
        {
            // 必要な場所だけ処理を行う
        }

        /// <summary>
        /// レイアウトを整える
        /// </summary>
        protected override void Layout()
        {
            base.Layout();

            // The asset is scaled first so the centring below uses its scaled width.
            Scale(mAsset_mc, mResizedScale);
            mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
        }

        /// <summary>
        /// 子を追加
        /// </summary>
        protected virtual void AddChildren()
        {
            // Later steps such as Layout, AddPlate and the button setup look up children inside
            // mAsset_mc, so this must run first.
            AddAsset(CreateAsset());
        }

        /// <summary>
        /// アセットを生成する
        /// </summary>
        /// <returns>アセット</returns>
        protected abstract MovieClip CreateAsset();

        /// <summary>
        /// スクロールさせる領域の高さの初期化
        /// </summary>
        /// <returns>高さ</returns>
        protected virtual float GetScrollAreaHeight()
        {
            // By default the whole content rect scrolls; CupBattleTermView subtracts its footer
            // height.
            return mContentRect.height;
        }

        /// <summary>
        /// 表示するカップタイトルIdがあるか
        /// </summary>
        /// <returns>存在の有無</returns>
        protected bool IsExistCupTitleId()
        {
            // UNKNOWN counts as "no title to show".
            return mDisplayCupTitlId != CupTitleId.UNKNOWN;
        }

        /// <summary>
        /// 上余白
        /// </summary>
        /// <returns>上余白</returns>
        protected virtual float GetTopMargin()
        {
            // Design units at 1024 width; AddScrollView multiplies this by mResizedScale, so 40
            // becomes 30 at scale 0.75.
            return 40;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected void Build()
        {
            // AddChildren must come first because Layout scales the asset it creates.
            // AddScrollView comes last because it reads the asset height after scaling.
            AddChildren();
            Layout();
            AddScrollView();
        }

        /// <summary>
        /// デッキボタンの初期状態
        /// </summary>
        protected void InitDeckButton()
        {
            var deck_btn = AsMovieClip(mAsset_mc, "deck_btn");
            // The lambda checks mDeckCallback when tapped, not when created, so SetDeckCallback
            // may be called after this.
            mDeckButton = new UIShiftDownButton(deck_btn, (sender) =>
            {
                if (mDeckCallback != null)
                {
                    mDeckCallback();
                }
            });
        }

        /// <summary>
        /// 詳細ボタンの初期状態
        /// </summary>
        protected virtual void InitDetailButton()
        {
            // Virtual so a subclass can replace the button; CupBattleTermView only hides the clip.
            var detail_btn = AsMovieClip(mAsset_mc, "detail_btn");
            mDetailButton = new UIShiftDownButton(detail_btn, (sender) =>
            {
                if (mDetailtCallback != null)
                {
                    mDetailtCallback();
                }
            });
        }

        /// <summary>
        /// デッキボタン選択処理
        /// </summary>
        protected void SelectDeck()
        {
            // Lets code other than the asset's deck_btn, such as a footer button, fire the same
            // deck callback.
            if (mDeckCallback != null)
            {
                mDeckCallback();
            }
        }

        /// <summary>
        /// バトル開始ボタンの選択処理
        /// </summary>
        protected void SelectStartBattle()
        {
            if (mStartBattleCallback != null)
            {
                mStartBattleCallback();
            }
        }

        /// <summary>
        /// プレートの追加
        /// </summary>
        protected void AddPlate()
        {
            var plate_mc = AsMovieClip(mAsset_mc, "plate_mc");
            // The plate is built with the current mDisplayCupTitlId, so the subclass must set that
            // field before Build.
            mPlate_mc = new CupProgressPlate(plate_mc, mTerm, mCupInfo, mDisplayCupTitlId);
            // The plate's handler forwards to mTop100Callback, read at tap time, so
            // SetTop100Callback can come later.
            mPlate_mc.SetTop100Callback(() =>
            {
                if (mTop100Callback != null)
                {
                    mTop100Callback();
                }
            });

            mAsset_mc.addChild(mPlate_mc);
        }

        /// <summary>
        /// プレートの削除
        /// </summary>
        protected void RemovePlate()
        {
            if (mPlate_mc != null)
            {
                mPlate_mc.Destroy();
                // It is detached from mAsset_mc, the parent it was added to in AddPlate.
                mAsset_mc.removeChild(mPlate_mc);
                mPlate_mc = null;
            }
        }

        /// <summary>
        /// スクロールビューの追加
        /// </summary>
        private void AddScrollView()
        {
            // Despite its name, this holds the rect's top edge and becomes the scroll view's y
            // below.
            var x = mContentRect.y;
            var width = LayoutUtils.STAGE_W;
            var height = GetScrollAreaHeight();
            // The margin is scaled with the asset; for example, 40 at scale 0.75 gives 30.
            var topMargin = GetTopMargin() * mResizedScale;

            mScrollView_mc = new ScrollView(width, height, topMargin, 0, 0);
            mScrollView_mc.AddItem(mAsset_mc);

            // Content height is the scaled asset height plus 20 scaled by scaleX; for example, a
            // height of 900 at scale 0.75 gives 915.
            var size = new Vector2(width, mAsset_mc.height + 20 * mAsset_mc.scaleX);
            mScrollView_mc.ContentSize = size;

            mScrollView_mc.ScrollBarHidden = true;

            // Index 0 puts the scroll view behind children added earlier, such as the footer of
            // CupBattleTermView.
            addChildAt(mScrollView_mc, 0);
            // Width equals STAGE_W here, so this always evaluates to 0.
            mScrollView_mc.x = (LayoutUtils.STAGE_W - width) * 0.5f;
            mScrollView_mc.y = x;
        }

        /// <summary>
        /// スクロールビューの削除
        /// </summary>
        private void RemoveScrollView()
        {
            if (mScrollView_mc != null)
            {
                mScrollView_mc.Destroy();
                removeChild(mScrollView_mc);
            }
        }

        /// <summary>
        /// ボタン系の削除
        /// </summary>
        private void DestroyButtons()
        {
            // All four stored callbacks are cleared, including mTop100Callback, which the plate
            // handler forwards to.
            mDeckCallback = null;
            mTop100Callback = null;
            mDetailtCallback = null;
            mStartBattleCallback = null;

            if (mDeckButton != null)
            {
                mDeckButton.Destroy();
                mDeckButton = null;
            }

            if (mDetailButton != null)
            {
                mDetailButton.Destroy();
                mDetailButton = null;
            }
        }
    }
}
