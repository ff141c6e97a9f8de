/*
 * Shows a card's flavor text in a panel that slides up and fades in, and hides the panel when its
 * close button is pressed. The constructor hides the panel and stores its resting y after Layout.
 * Each Show sets the text and replays the animation from 60 below that resting spot. The text
 * field is borrowed from TTFCache on the first Show and handed back on Destroy.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    #region CardDetailViewFlavorText

    /// <summary>
    /// カード詳細画面：フレーバーテキスト表示
    /// </summary>
    public class CardDetailViewFlavorText : AppDisplayObjectContainer
    {
        // 閉じるボタン
        private UIShiftDownButton mCloseButton;
        // テキスト
        private UnityTTFBitmapTextField mFlavorText;
        // デフォルト位置Y
        private float mDefaultPositionY;

        #region public

        public CardDetailViewFlavorText(MovieClip asset) : base(asset)
        {
            Hide();
            AddChildren();
            Layout();
            // Read after Layout so the animation returns the panel to its laid-out position.
            mDefaultPositionY = mAsset_mc.y;
        }

        /// <summary>
        /// 表示中かどうか
        /// </summary>
        public bool IsVisible
        {
            get { return mAsset_mc.visible; }
        }

        public override void Destroy()
        {
            // Hands the text field back to TTFCache for reuse instead of destroying it.
            TTFCache.Cache(mFlavorText);
            mCloseButton.Destroy();
            base.Destroy();
        }

        /// <summary>
        /// 表示開始
        /// </summary>
        public void Show(string text)
        {
            if (IsVisible == true)
            {
                // Show calls made while the panel is visible are ignored, including any new text
                // they carry.
                return;
            }
            SetFlavorText(text);
            mAsset_mc.visible = true;
            ShowAnimation();
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void Hide()
        {
            mAsset_mc.visible = false;
        }

        #endregion

        #region private

        /// <summary>
        /// 子要素を追加
        /// </summary>
        private void AddChildren()
        {
            AddCloseButton();
        }

        /// <summary>
        /// 閉じるボタンを追加
        /// </summary>
        private void AddCloseButton()
        {
            var asset = AsMovieClip(mAsset_mc, "flavor_close_btn");
            mCloseButton = new UIShiftDownButton(asset, (sender) => { Hide(); });
        }

        /// <summary>
        /// フレーバーテキスト設定
        /// </summary>
        private void SetFlavorText(string text)
        {
            var format = ReversidText.CreateFormat_JP(FMT.MODEMIN_BLACK_40);
            format.swfTTFLineMultiplier = 1.5f;
            if (mFlavorText == null)
            {
                // The field is taken from the cache once and reused; later calls only reset its
                // format, y and text.
                mFlavorText = TTFCache.Get(TTFCacheKey.CARD_DETAIL_FLAVOR_TEXT, format);
                mFlavorText.textFormat = format;
                mFlavorText.x = 78;
                mFlavorText.width = 850;
                mFlavorText.height = 850;
                mAsset_mc.addChild(mFlavorText);
            }
            mFlavorText.textFormat = format;
            mFlavorText.y = 78;
            mFlavorText.text = text;
        }

        /// <summary>
        /// 表示アニメーション開始
        /// </summary>
        private void ShowAnimation()
        {
            // The fade (0.1 s) and the move (0.3 s) start together, so the panel is fully opaque
            // well before it settles.
            mAsset_mc.y = mDefaultPositionY + 60;
            FadeIn(mAsset_mc, 0.1f, 0, false, "linear");
            MoveTo(mAsset_mc, 0, mDefaultPositionY, 0.3f, 0, false, "easeOutExpo");
        }

        #endregion
    }

    #endregion
}
