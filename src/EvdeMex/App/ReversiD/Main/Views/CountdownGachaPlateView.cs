/*
 * Premium gacha plate variant that loads the special top asset. It replaces the footer setup with
 * a single ten-draw button whose price comes from the gacha model.
 */
using System;

using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class CountdownGachaPlateView : PremiumGachaPlateView
    {
        public CountdownGachaPlateView(ImmutableGachaModel gacha, Action<int> selectedCallback, Action detailCallback, Action selectBingoCallback) : base(gacha, selectedCallback, detailCallback, selectBingoCallback)
        {
        }

        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewSpecial");
        }

        //
        // 10連ガチャボタン
        //
        protected override void InitFooterButtons(NumberStyle priceStyle, NumberStyle salePriceStyle)
        {
            var button_mc = AsMovieClip(mFooter_mc, "exec_btn");
            // Binds the footer's exec button as mButton_2 for a 10-draw, priced at the star pieces
            // the model requires for 10 and shown in the pink number style.
            mButton_2 = InitButtonAt(button_mc, 10, mGacha.GetRequiredStarPiece(10),
                true, true, NumberStyle.PINK100);

            // 10連ガチャ
            var itemButtonDisplay_mc = AsMovieClip(button_mc, "base_mc");
            // Sets the button's base clip to frame 2 explicitly rather than leaving it on its
            // default frame.
            itemButtonDisplay_mc.gotoAndStop(2);
        }
    }
}
