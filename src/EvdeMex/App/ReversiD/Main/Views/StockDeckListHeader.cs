/*
 * Header bar for the saved deck list, drawn from a 1024 by 78 design and scaled to screen width
 * under the nav bar. It shows a fixed title, a count in the form number/100 and a sort button
 * whose label and right-aligned position follow the current sort. The constructor builds the
 * labels and the button before Layout scales the whole header. Destroy drops the callback first,
 * then the labels, then the button.
 */
using System;

using pumpkin.display;
using pumpkin.text;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 編成一覧の上部ヘッダー
    /// </summary>
    public class StockDeckListHeader : AppDisplayObjectContainer
    {
        public static readonly float PSD_HEIGHT = 78;
        public static readonly float PSD_WIDTH = 1024;
        private static readonly string NUMBER_TITLE = "保存編組數:";
        /// <summary>
        /// Fixed denominator of the shown count; SetNumber does not clamp to it.
        /// </summary>
        private static readonly int MAX_NUMBER = 100;

        private DropshadowTextView mNumberTitleText;
        private BitmapFontDisplay mNumberText;

        private CardBoxHeaderIconButton mSort_btn;
        private Action mSortCallback;


        public StockDeckListHeader(Action sortCallback)
        {
            mSortCallback = sortCallback;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            // The callback is dropped before the button is destroyed, and the tap handler
            // null-checks it, so a late tap does nothing.
            mSortCallback = null;
            // Text
            DestroyLabels();
            DestroySortButton();
            base.Destroy();
        }

        public void SetNumber(int number)
        {
            if (mNumberText != null)
            {
                // Shows the count over the maximum: 7 gives "7/100".
                mNumberText.String = "" + number + "/" + MAX_NUMBER;
            }
        }

        public void SetStockDeckSort(StockDeckSort stockDeckSort)
        {
            if (mSort_btn != null)
            {
                mSort_btn.Text = DeckHelper.GetStockDeckSortTitle(stockDeckSort);
                // Recomputed on each call because a new title can change the button width: a
                // 200-wide button gets x = 1024 - 200 - 20 = 804.
                mSort_btn.x = PSD_WIDTH - mSort_btn.ButtonWidth - 20;
            }
        }

        public float HeightExludeShadow
        {
            get
            {
                // Design height times the horizontal scale set in Layout: at scale 0.75 this is 78
                // * 0.75 = 58.5.
                return PSD_HEIGHT * scaleX;
            }
        }

        protected override void Layout()
        {
            base.Layout();
            Scale(this, LayoutUtils.SCALE_X);
            y = LayoutUtils.NAV_BAR_H - 1; // -1 for shadow and collision gap
        }

        private void AddChildren()
        {
            // ROOT
            MovieClip headerView = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "StockDeckHeader");
            AddAsset(headerView);
            AddLabels();
            AddSortButton();
        }

        private void AddLabels()
        {
            var tf = new TextFormat();
            tf.size = 34; // 34
            tf.color = ReversidText.COLOR_BROWN_LIGHT;
            tf.font = ReversidText.FONT_MINCYO;
            int w = 240; // 240
            // The text box is 240 wide and three times the font size high.
            mNumberTitleText = new DropshadowTextView(tf, w, tf.size * 3, 0f, 4f);
            mAsset_mc.addChild(mNumberTitleText);
            mNumberTitleText.x = 20;
            mNumberTitleText.y = 20;
            mNumberTitleText.Text = NUMBER_TITLE;

            mNumberText = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.BEIGE100, Align.LEFT, 1f);
            mAsset_mc.addChild(mNumberText);
            // Starts 20 past the title box's 240 width, at x 260, so the number follows the title.
            mNumberText.x = w + 20;
            mNumberText.y = 20;
            mNumberText.Size = 36;
        }

        private void DestroyLabels()
        {
            if (mNumberTitleText != null)
            {
                mNumberTitleText.Destroy();
                mNumberTitleText = null;
            }
            if (mNumberText != null)
            {
                mNumberText.Destroy();
                mNumberText = null;
            }
        }

        private void AddSortButton()
        {
            var asset = AsMovieClip(mAsset_mc, "sort_btn");
            mSort_btn = new CardBoxHeaderIconButton(asset, sender =>
            {
                if (mSortCallback != null)
                {
                    mSortCallback();
                }
            });
            mAsset_mc.addChild(mSort_btn);
        }

        private void DestroySortButton()
        {
            if (mSort_btn != null)
            {
                mSort_btn.Destroy();
                mAsset_mc.removeChild(mSort_btn);
                mSort_btn = null;
            }
        }
    }
}
