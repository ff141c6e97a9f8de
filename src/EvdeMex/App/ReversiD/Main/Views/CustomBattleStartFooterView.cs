/*
 * Builds a footer with start and cancel buttons from the "StartCancelFooterView" asset. The
 * constructor stores both callbacks before AddChildren wraps the asset's start_mc and cancel_mc
 * clips in UIShiftDownButtons. Their lambdas call the stored callbacks at tap time. ToDarken
 * changes only the start button's normal colour. Layout moves the asset up by the tab bar height
 * less 1.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// カスタム戦闘画面フッター用のクラス
    /// </summary>
    public class CustomBattleStartFooterView : AbstractFooterView
    {
        // スタートボタンを押した時のコールバック
        private Action mStartCallback;

        // キャンセルボタンを押した時のコールバック
        private Action mCancelCallback;

        // スタートボタン
        private UIShiftDownButton mStartButton;
        
        // キャンセルボタン
        private UIShiftDownButton mCancelButton;
        
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="startCallback">スタートボタンを押した時のコールバック</param>
        /// <param name="cancelCallback">キャンセルボタンを押した時のコールバック</param>
        public CustomBattleStartFooterView(Action startCallback, Action cancelCallback)
        {
            this.mStartCallback = startCallback;
            this.mCancelCallback = cancelCallback;
            this.AddChildren();
            this.Layout();
        }
        
        /// <summary>
        /// デストラクタ
        /// </summary>
        public override void Destroy()
        {
            // Both buttons are created in AddChildren from the constructor, so they exist here and
            // are destroyed before the base tears down the asset.
            this.mStartButton.Destroy();
            this.mCancelButton.Destroy();
            base.Destroy();
        }

        /// <summary>
        /// スタートボタンの色を暗くするかの判定
        /// </summary>
        /// <param name="isDarken">スタートボタンの色を暗くするか</param>
        public void ToDarken(bool isDarken)
        {
            // Only the start button's normal colour is switched between the disabled and default
            // colours; the cancel button is left alone.
            this.mStartButton.UpdateNormalColor(
                isDarken
                    ? UIButton.DISABLED_COLOR
                    : UIButton.DEFAULT_COLOR);
        }

        /// <summary>
        /// レイアウトの計算をする
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
            // The two steps give a net upward move of TAB_BAR_H - 1 from where the base layout
            // placed the asset.
            base.mAsset_mc.y -= LayoutUtils.TAB_BAR_H;
            base.mAsset_mc.y += 1;
        }
        
        /// <summary>
        /// アセット作成
        /// </summary>
        /// <returns>インスタンス</returns>
        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "StartCancelFooterView");
        }

        /// <summary>
        /// 子を生成
        /// </summary>
        protected override void AddChildren()
        {
            // The base runs first; the lookups below read child clips out of mAsset_mc.
            base.AddChildren();
            
            var startMc = AsMovieClip(this.mAsset_mc, "start_mc");
            // The lambdas call the stored callbacks with no null check when tapped.
            this.mStartButton = new UIShiftDownButton(startMc, sender => this.mStartCallback(), null);

            var cancelMc = AsMovieClip(this.mAsset_mc, "cancel_mc");
            this.mCancelButton = new UIShiftDownButton(cancelMc, sender => this.mCancelCallback(), null);
        }
    }
}
