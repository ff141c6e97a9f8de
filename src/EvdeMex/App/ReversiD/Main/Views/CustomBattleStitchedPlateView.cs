/*
 * Wraps a CustomBattlePlateView, built from the asset's plate_mc child for the given area, inside
 * a stitched separator frame, and destroys the plate before the base teardown.
 */
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views {
    using ReversiD.Common.Views;
    using ReversiD.Views;
    using Interfaces;

    public class CustomBattleStitchedPlateView : AbstractCustomBattleComponentView {
        //============================================================
        // declaration area.
        //============================================================
        private CustomBattlePlateView mPlate_mc;

        //============================================================
        // setup.
        //============================================================
        public CustomBattleStitchedPlateView(ICustomBattleArea area, MovieClip mc) : base(mc) {
            AddChildren(area);
        }

        //============================================================
        // destroy.
        //============================================================
        public override void Destroy() {
            // The plate destroys its own number displays, including the optional streak display.
            mPlate_mc.Destroy();
            base.Destroy();
        }

        //============================================================
        // private method.
        //============================================================
        private void AddChildren(ICustomBattleArea area) {
            // プレート.
            mPlate_mc = new CustomBattlePlateView(area, AsMovieClip(mAsset_mc, "plate_mc"));
            mAsset_mc.addChild(mPlate_mc);

            // 区切りグラフィック.
            StitchedFrameView.AddStitchedFrameViewWithGuide("guideframe_mc", mAsset_mc, ReversiD.Common.Views.ColorUtils.HexToColor(0xA2730E), StitchedFrameView.WidthType.FULL, false);
        }
    }
}
