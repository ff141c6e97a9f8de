/*
 * Draws the stocked class match reward as right-aligned gold bitmap digits at size 48, inside the
 * stock_mc child of the plate clip given to the constructor. The number is set once here, and the
 * digit display is destroyed together with the plate.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// クラスマッチストック: the class match reward stocked so far, shown in the given plate clip.
    /// </summary>
    public class ClassMatchStockPlate : AppDisplayObjectContainer
    {
        private BitmapFontDisplay mStock_mc;

        public ClassMatchStockPlate(MovieClip container, int stockReward) : base(container)
        {
            mStock_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD100, Align.RIGHT, 1f);
            mStock_mc.Size = 48;
            mStock_mc.Num = stockReward;
            AsMovieClip(mAsset_mc, "stock_mc").addChild(mStock_mc);
        }

        public override void Destroy()
        {
            mStock_mc.Destroy();
            base.Destroy();
        }
    }
}
