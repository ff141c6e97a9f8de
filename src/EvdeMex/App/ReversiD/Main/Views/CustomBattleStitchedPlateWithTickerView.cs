/*
 * Combines a score plate and a rotating ticker in one stitched frame. The plate is built from
 * plate_mc with the area's figures, and the ticker from ticker_mc. Ticker content arrives later
 * through StartTickerRotation, so the ticker shows nothing until that is called. Destroy tears
 * down the ticker, then the plate, then the base view.
 */
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views {
    using ReversiD.Common.Views;
    using ReversiD.Views;
    using Interfaces;

    public class CustomBattleStitchedPlateWithTickerView : AbstractCustomBattleComponentView {
        //============================================================
        // declaration area.
        //============================================================
        private CustomBattlePlateView mPlate_mc;
        /// <summary>
        /// Starts empty; it shows content only after StartTickerRotation is given a non-empty list.
        /// </summary>
        private CustomBattleTickerView mTicker_mc;

        //============================================================
        // setup.
        //============================================================
        public CustomBattleStitchedPlateWithTickerView(ICustomBattleArea area, MovieClip mc) : base(mc) {
            AddChildren(area);
        }

        //============================================================
        // destroy.
        //============================================================
        public override void Destroy() {
            // The ticker goes first so its rotation coroutine stops before any display it animates
            // is removed.
            mTicker_mc.Destroy();
            mPlate_mc.Destroy();
            base.Destroy();
        }

        //============================================================
        // method.
        //============================================================
        public void StartTickerRotation(List<ITicker> tickerList) {
            // Each call replaces any running rotation; a null or empty list ends the new rotation
            // immediately.
            mTicker_mc.StartRotation(tickerList); 
        }

        //============================================================
        // private method.
        //============================================================
        private void AddChildren(ICustomBattleArea area) {
            // プレート.
            mPlate_mc = new CustomBattlePlateView(area, AsMovieClip(mAsset_mc, "plate_mc"));
            mAsset_mc.addChild(mPlate_mc);

            // ティッカー.
            mTicker_mc = new CustomBattleTickerView(AsMovieClip(mAsset_mc, "ticker_mc"));
            mAsset_mc.addChild(mTicker_mc);

            // 区切りグラフィック.
            StitchedFrameView.AddStitchedFrameViewWithGuide("guideframe_mc", mAsset_mc, ColorUtils.HexToColor(0xA2730E), StitchedFrameView.WidthType.FULL, false);
        }
    }
}
