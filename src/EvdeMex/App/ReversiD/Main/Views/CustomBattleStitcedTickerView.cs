/*
 * Wraps a rotating ticker in a stitched separator frame. The ticker is built from the asset's
 * ticker_mc child, and StartRotation passes the list of tickers straight to it. Destroy tears the
 * ticker down, which stops its rotation coroutine, before the base teardown runs.
 */
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views {
    using ReversiD.Common.Views;
    using ReversiD.Views;
    using Interfaces;

    public class CustomBattleStitcedTickerView : AbstractCustomBattleComponentView {
        //============================================================
        // declaration area.
        //============================================================
        private CustomBattleTickerView mTicker_mc;

        //============================================================
        // setup.
        //============================================================
        public CustomBattleStitcedTickerView(MovieClip mc) : base(mc) {
            AddChildren();
        }

        //============================================================
        // destroy.
        //============================================================
        public override void Destroy() {
            // Destroying the ticker first stops any running rotation coroutine before the rest of
            // the view is removed.
            mTicker_mc.Destroy();
            base.Destroy();
        }

        //============================================================
        // method.
        //============================================================
        public void StartRotation(List<ITicker> tickerList) {
            // Any rotation already running on the ticker is stopped and replaced by one over this
            // list.
            mTicker_mc.StartRotation(tickerList);
        }

        //============================================================
        // private method.
        //============================================================
        private void AddChildren() {
            // ティッカー.
            mTicker_mc = new CustomBattleTickerView(AsMovieClip(mAsset_mc, "ticker_mc"));
            mAsset_mc.addChild(mTicker_mc);

            // 区切りグラフィック.
            StitchedFrameView.AddStitchedFrameViewWithGuide("guideframe_mc", mAsset_mc, ColorUtils.HexToColor(0xA2730E), StitchedFrameView.WidthType.FULL, false);
        }
    }
}
