/*
 * Rotates a list of tickers through one icon-and-text panel. StartRotation launches a coroutine
 * that shows each ticker in turn: it sets the icon frame and text, then slides and fades the panel
 * in from 48 units to the right and holds it for four seconds. The list is cycled endlessly unless
 * it holds a single entry. Only one coroutine runs at a time, because starting a new one or
 * destroying the view stops the current one.
 */
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views {
    using ReversiD.Common.Views;
    using ReversiD.Views;
    using Interfaces;
    using EvdeMex.App.ReversiD.Utils;

    public class CustomBattleTickerView : AbstractCustomBattleComponentView {
        private readonly float FADE_TIME = 0.2f;
        private readonly float FADE_DISTANCE = 48;
        /// <summary>
        /// Seconds each ticker stays shown before the next one slides in.
        /// </summary>
        private readonly float ROTATION_INTERVAL = 4;

        //============================================================
        // declaration area.
        //============================================================
        private Coroutine mCoroutine = null;
        /// <summary>
        /// Holds both the icon and the text so the pair can be moved and faded as one unit.
        /// </summary>
        private MovieClip mContainer_mc;
        private pumpkin.swf.UnityTTFBitmapTextField mDesc_txt;

        //============================================================
        // setup.
        //============================================================
        public CustomBattleTickerView(MovieClip mc) : base(mc) {
            AddChildren();
        }

        //============================================================
        // destroy.
        //============================================================
        public override void Destroy() {
            StopRotation();
            base.Destroy();
        }

        //============================================================
        // method.
        //============================================================
        public void StartRotation(List<ITicker> tickerList) {
            // Any previous rotation is stopped first so two coroutines never drive the same panel.
            StopRotation();
            mCoroutine = UnityUtils.StartCoroutine(RotateTicker(tickerList));
        }

        public void StopRotation() {
            if (mCoroutine == null) {
                return;
            }

            UnityUtils.StopCoroutine(mCoroutine);
            mCoroutine = null;
        }

        //============================================================
        // private method.
        //============================================================
        private void AddChildren() {
            // 枠の入れ物を作る.
            mContainer_mc = new MovieClip();
            mAsset_mc.addChild(mContainer_mc);

            // アイコン.
            MovieClip icon_mc = AsMovieClip(mAsset_mc, "icon_mc");
            icon_mc.gotoAndStop(1);
            // icon_mc is moved into the container, which is why RotateTicker looks it up by name
            // inside mContainer_mc.
            mContainer_mc.addChild(icon_mc);

            // テキスト.
            mDesc_txt = CreateTTFText(284, TextFieldAlign.LEFT, ReversidText.COLOR_LIGHT_GRAY);
            mContainer_mc.addChild(mDesc_txt);
            mDesc_txt.x = 80;
            mDesc_txt.y = 24;
        }

        private IEnumerator RotateTicker(List<ITicker> tickerList) {
            // A null or empty list ends the coroutine at once and leaves the panel as it was.
            if(tickerList == null || tickerList.Count == 0) {
                yield break;
            }

            while (true) { 
                // The list is enumerated on every pass, so it must not be changed while the
                // rotation runs or the enumeration will throw.
                foreach (ITicker ticker in tickerList) {
                    int frame = TickerTypeToFrame(ticker.Type);
                    AsMovieClip(mContainer_mc, "icon_mc").gotoAndStop(frame);

                    HtmlUtils.SetHtmlText(mDesc_txt, ticker.Text, 0, "...");

                    // ティッカー移動.
                    mContainer_mc.x += FADE_DISTANCE;
                    MoveTo(mContainer_mc, mContainer_mc.x - FADE_DISTANCE, mContainer_mc.y, 0.3f, 0f, false, "easeOutExpo");
                    FadeIn(mContainer_mc, FADE_TIME, 0f, false, "linear");
                    yield return new WaitForSeconds(ROTATION_INTERVAL);
                }

                // 一個しかなかったら終了.
                if (tickerList.Count == 1) {
                    yield break;
                }

                // Between full passes the coroutine waits one frame before starting the list
                // again.
                yield return null;
            }
        }

        private int TickerTypeToFrame(TickerType t) {
            // Types with no case here, including any future ones, use frame 1.
            int ret = 1;
            switch (t) {
                case TickerType.WIN:                ret = 2; break;
                case TickerType.START:              ret = 3; break;
                case TickerType.JOIN:               ret = 4; break;
                case TickerType.CONTINUOUS_WIN_CNT: ret = 5; break;
                case TickerType.RANKING:            ret = 6; break;
                case TickerType.POINT:              ret = 7; break;
            }

            return ret;
        }
    }
}
