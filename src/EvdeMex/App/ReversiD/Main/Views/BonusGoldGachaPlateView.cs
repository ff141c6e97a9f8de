/*
 * Gold gacha plate variant that swaps in the bonus-gold top asset. It builds the plate from the
 * inherited helpers in a set order: buttons first, then slide banners, the message block and the
 * footer message.
 */
using System;

using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BonusGoldGachaPlateView : GoldGachaPlateView
    {
        public BonusGoldGachaPlateView(ImmutableGachaModel gacha, Action<int> selectedCallback) : base(gacha, selectedCallback)
        {
        }

        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewBonusGold");
        }

        protected override void InitPlate()
        {
            InitButtons();

            LoadSlideBanners(985, 570); // 985 x 570

            AddMessage(10, 118);// y 118
            AddFooterMessage(ColorUtils.HexToColor(0xF2F2F2), 33);
        }
    }
}
