/*
 * Bottom footer holding one price button for a custom battle. The constructor first builds the
 * base plate, the button, its label clip and an orange price number, then scales the whole asset
 * to the content area's width and pins it to that area's bottom edge. Callers can then switch the
 * label between create and join, show or hide a lock icon, dim the button and change the shown
 * price. Pressing the button invokes the stored callback until Destroy clears it.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CustomBattlePriceFooterView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Footer height in the asset's unscaled units. BaseHeight multiplies it by the current
        /// scale.
        /// </summary>
        private const float PSD_FOOTER_HEIGHT = 220;

        /// <summary>
        /// Values double as frame numbers of the button's text clip, so CREATE shows frame 1 and
        /// JOIN shows frame 2.
        /// </summary>
        public enum TextType
        {
            CREATE = 1,
            JOIN = 2
        }

        private Action mCallback;
        private MovieClip mButton_mc;
        private MovieClip mText_mc;
        private MovieClip mLockIcon_mc;
        private UIShiftDownButton mButton;
        private BitmapFontDisplay mPrice_mc;

        public CustomBattlePriceFooterView(Action callback)
        {
            mCallback = callback;
            AddChildren();
            Layout();
        }

        /// <summary>
        /// This value depends on mAsset_mc.scaleX, so it is only correct after Layout has scaled
        /// the asset. For example, a scale of 0.75 gives 220 × 0.75 = 165.
        /// </summary>
        public float BaseHeight => PSD_FOOTER_HEIGHT * mAsset_mc.scaleX;

        public void ToDarken(bool darken)
        {
            mButton.UpdateNormalColor(darken ? UIButton.DISABLED_COLOR : UIButton.DEFAULT_COLOR);
        }

        public void UpdatePrice(int price)
        {
            var priceString = price.ToString();
            // Single-digit prices get an "x " prefix, so 5 shows as "x 5" while 12 shows as "12".
            if (priceString.Length == 1)
            {
                priceString = "x " + priceString;
            }
            mPrice_mc.String = priceString;
        }

        public void UpdateTextType(TextType textType)
        {
            mText_mc.gotoAndStop((int) textType);
        }

        public void UpdateLockIcon(bool isLock)
        {
            if (isLock)
            {
                // The icon is created on first use and the same instance is reused on later calls.
                mLockIcon_mc = mLockIcon_mc ?? LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "LockIcon");
                mAsset_mc.addChild(mLockIcon_mc);
                // The icon sits 30 units left of and 25 units above the button's origin.
                mLockIcon_mc.x = mButton_mc.x - 30f;
                mLockIcon_mc.y = mButton_mc.y - 25f;
            }
            else
            {
                // Unlocking before any lock was shown leaves the field null, so nothing is
                // removed. A removed icon is kept for reuse.
                if (mLockIcon_mc != null)
                {
                    mAsset_mc.removeChild(mLockIcon_mc);
                }
            }
        }

        public override void Destroy()
        {
            // Clearing the callback makes a button press that arrives after teardown do nothing,
            // because the press handler checks for null.
            mCallback = null;
            if (mButton != null)
            {
                mButton.Destroy();
                mButton = null;
            }
            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
            var area = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            // The asset is treated as 1024 units wide. For example, an area width of 768 gives a
            // scale of 0.75.
            var scale = area.width / 1024f;
            Scale(mAsset_mc, scale);
            mAsset_mc.x = (LayoutUtils.STAGE_W - mAsset_mc.width) * 0.5f;
            // The bottom of the scaled footer lands one unit below area.yMax. With BaseHeight 165,
            // y = yMax + 1 − 165.
            mAsset_mc.y = area.yMax + 1 - BaseHeight;
        }

        private void AddChildren()
        {
            AddAsset();
            var viewBase_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "FooterViewBase");
            mAsset_mc.addChild(viewBase_mc);
            mButton_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "PriceFooterButton");
            mButton_mc.stopAll();
            mText_mc = AsMovieClip(mButton_mc, "text_mc");
            mButton = new UIShiftDownButton(mButton_mc, sender =>
            {
                if (mCallback != null)
                {
                    mCallback();
                }
            });
            mAsset_mc.addChild(mButton_mc);
            // The button is centred horizontally on the base plate's width.
            mButton_mc.x = (viewBase_mc.width - mButton_mc.width) * 0.5f;

            mPrice_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS,
                ReversiD.Common.Essentials.NumberStyle.WHITE100, ReversiD.Common.Essentials.Align.RIGHT);
            // The price is a child of the button, so it moves with the button. It is right-aligned
            // at x 920 inside the button.
            mButton_mc.addChild(mPrice_mc);
            mPrice_mc.x = 920f;
            mPrice_mc.y = 90f;
            mPrice_mc.Size = 40;
            mPrice_mc.colorTransform = ColorUtils.HexToColor(0xEB6100);
        }
    }
}
