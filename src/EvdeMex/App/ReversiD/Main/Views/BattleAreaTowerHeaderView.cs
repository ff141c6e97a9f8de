/*
 * Adds a tower status bar under the battle area banner. The bar holds a friend status button, a
 * floor number drawn twice as a shadow and a text, and a character layer placed after the number.
 * AddChildren runs inside the base constructor, so the button is built before this constructor
 * stores the callback. The button's lambda reads the field when tapped, so the stored callback is
 * still the one used. Layout places the bar at the banner's bottom minus its shadow.
 * SetCurrentStageNo rewrites both number displays and moves the character layer to follow the
 * digits.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 戦闘エリア画面ヘッダービュー
    /// </summary>
    public class BattleAreaTowerHeaderView : BattleAreaHeaderView
    {
        // テキストのシャドウのY
        private const float TEXT_SHADOW_OFFSET_Y   = 4f;
        
        // ステータスバー
        private MovieClip mStatusBar_mc;
        
        // キャラクターレイヤー
        private MovieClip mCharLayor_mc;
        
        // 助っ人ステータスボタン
        private MovieClip mFriendSituation_btn;
        
        // テキスト
        private BitmapFontDisplay mLayerText_mc;
        
        // テキストシャドウ
        private BitmapFontDisplay mLayerTextShadow_mc;
        
        // 助っ人ステータスボタン
        private UIShiftDownButton mFriendSituationButton;
        
        // 助っ人ステータスボタンのコールバック
        private Action mSelectFriendSituationCallback;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="area">戦闘エリア情報</param>
        /// <param name="selectFriendCallback">助っ人ステータスボタンのコールバック</param>
        public BattleAreaTowerHeaderView(IBattleArea area, Action selectFriendCallback) : base(area)
        {
            // This runs after the base constructor has already built the button; that works only
            // because the button's lambda reads this field at tap time.
            this.mSelectFriendSituationCallback = selectFriendCallback;
        }
        
        /// <summary>
        /// デストラクタ
        /// </summary>
        public override void Destroy()
        {
            // RemoveStatusBar destroys only the two number displays; the bar itself stays a child
            // of this view until base.Destroy.
            this.RemoveStatusBar();
            // Clearing the callback before the button is destroyed means a late tap would call
            // through a null field.
            this.mSelectFriendSituationCallback = null;
            if (this.mFriendSituationButton != null)
            {
                this.mFriendSituationButton.Destroy();
                this.mFriendSituationButton = null;
            }
            base.Destroy();
        }

        /// <summary>
        /// 現在の階層数設定
        /// </summary>
        /// <param name="currentStageNum">現在の階層数</param>
        public void SetCurrentStageNo(int currentStageNum)
        {
            // Returns without a change when the number displays have not been created.
            if (this.mLayerText_mc == null)
            {
                return;
            }
            string text = currentStageNum.ToString();
            // The shadow and the main text always get the same string, so they stay aligned.
            mLayerTextShadow_mc.String = text;
            mLayerText_mc.String = text;
            // The character layer follows the digits with a 2-unit gap; text at x 220 with width
            // 40 puts the layer at x 262.
            mCharLayor_mc.x = mLayerText_mc.x + mLayerText_mc.width + 2;
        }
        
        /// <summary>
        /// 子を配置
        /// </summary>
        protected override void AddChildren()
        {
            // The base runs first so mAsset_mc and the banner exist. The status bar must come
            // before the layer text and the button, which look up or add into it.
            base.AddChildren();

            this.AddStatusBar();
            this.AddLayerText();
            this.InitFriendSituationButton();
        }

        /// <summary>
        /// ビューの配置をする
        /// </summary>
        protected override void Layout()
        {
            base.Layout();

            // The bar's top overlaps the banner by the scaled shadow height; asset y 76.5, height
            // 220 and shadow 21 give y 275.5.
            mStatusBar_mc.y = mAsset_mc.y + mAsset_mc.height - this.ShadowOffset;
            // The bar is a child of this view, not of the asset, so it is scaled by the global
            // SCALE_X rather than by the header's own scale.
            this.Scale(mStatusBar_mc, LayoutUtils.SCALE_X);
        }

        /// <summary>
        /// ステータスバーを足す
        /// </summary>
        private void AddStatusBar()
        {
            mStatusBar_mc = LinkageSWF.CreateMovieClip(LinkageSWF.TOWER, "StatusBar");
            addChild(mStatusBar_mc);
            
            // 助っ人ステータスボタン
            mFriendSituation_btn = AsMovieClip(mStatusBar_mc, "friend_situation_mc");
            mStatusBar_mc.addChild(mFriendSituation_btn);

            mCharLayor_mc = LinkageSWF.CreateMovieClip(LinkageSWF.TOWER, "CharacterLayer");
            // This x is only a starting value; SetCurrentStageNo moves the layer to sit after the
            // digits.
            mCharLayor_mc.x = 220;
            mCharLayor_mc.y = 22;
            mStatusBar_mc.addChild(mCharLayor_mc);
        }

        /// <summary>
        /// 助っ人ステータスボタンを初期化
        /// </summary>
        private void InitFriendSituationButton()
        {
            // The lambda reads mSelectFriendSituationCallback when tapped, not when the button is
            // created.
            mFriendSituationButton = new UIShiftDownButton(mFriendSituation_btn, sender => this.mSelectFriendSituationCallback(), null);
        }
        
        /// <summary>
        /// レイヤーテキストを足す
        /// </summary>
        private void AddLayerText()
        {
            // The shadow sits 4 units below the text (y 26 against 22) and is added first, so the
            // beige text draws over it.
            mLayerTextShadow_mc = CreateBitmapFontDisplay(NumberStyle.BLACK100, Align.LEFT, 36, 220, 26);
            mStatusBar_mc.addChild(mLayerTextShadow_mc);
            
            mLayerText_mc = CreateBitmapFontDisplay(NumberStyle.BEIGE100, Align.LEFT, 36, 220, 22);
            mStatusBar_mc.addChild(mLayerText_mc);
        }
        
        /// <summary>
        /// ビットマップフォント作成
        /// </summary>
        /// <param name="style">テキストスタイル</param>
        /// <param name="align">配置</param>
        /// <param name="size">サイズ</param>
        /// <param name="x">X点</param>
        /// <param name="y">Y点</param>
        /// <returns>ビットマップフォント</returns>
        private BitmapFontDisplay CreateBitmapFontDisplay(NumberStyle style, Align align, float size, float x, float y)
        {
            // The display is created at scale 1 and then sized by Size, so the size argument
            // controls the digit height.
            var display = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, align, 1f);
            display.x = x;
            display.y = y;
            display.Size = size;
            return display;
        }
        
        /// <summary>
        /// ステータスバーを削除
        /// </summary>
        private void RemoveStatusBar()
        {
            if (this.mLayerText_mc != null)
            {
                this.mLayerText_mc.Destroy();
            }

            if (this.mLayerTextShadow_mc != null)
            {
                this.mLayerTextShadow_mc.Destroy();
            }
        }
    }
}
