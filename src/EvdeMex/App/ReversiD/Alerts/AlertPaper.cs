/*
 * Stretches an alert's paper background to a wanted height by stacking copies of a repeat clip
 * between the asset's header_mc and footer_mc children, then moving the footer below the last
 * copy. Reset removes earlier copies so AdjustHeight can be called again without piling them up.
 * Both do nothing if either named child is missing or after Destroy.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.swf;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Alerts
{
    public class AlertPaper : AppDisplayObjectContainer
    {
        public AlertPaper(MovieClip asset) : base(asset)
        {
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            base.Destroy();
            // Nulling these makes later Reset and AdjustHeight calls return early.
            mHeader_mc = null;
            mFooter_mc = null;
        }

        public void Reset()
        {
            if (null == mFooter_mc || null == mHeader_mc)
            {
                return;
            }
            if (null != mRepeats)
            {
                foreach (var repeat in mRepeats)
                {
                    mAsset_mc.removeChild(repeat);
                }
            }
            mFooter_mc.y = 0f;
            // A new list is made even on the first call, when mRepeats is still null; AdjustHeight
            // relies on this before it adds copies.
            mRepeats = new List<MovieClip>();
        }

        /// <summary>
        /// アセットのアラートを指定した高さまで伸長する。
        /// </summary>
        /// <param name="toHeight">高さ</param>
        public void AdjustHeight(float toHeight)
        {
            if (null == mFooter_mc || null == mHeader_mc)
            {
                return;
            }
            Reset();

            var headerHeight = mHeader_mc.height;
            var footerHeight = mFooter_mc.height;
            // A throwaway clip is created only to measure one repeat's height.
            var repeatHeight = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ALERT, "AlertViewPaperRepeat").height;
            var rest = toHeight - headerHeight - footerHeight;
            // Example with header 100, footer 80, repeat 50: toHeight 400 gives rest 220 and add
            // ceil(4.4)=5, with 30 surplus, so no extra; toHeight 380 gives add 4 and surplus 0,
            // below 20 (40% of 50), so add becomes 5. A negative rest clamps to 0 copies.
            int add = Mathf.CeilToInt(rest / repeatHeight);
            if (add < 0) { add = 0; }
            if (add * repeatHeight + headerHeight + footerHeight - toHeight < repeatHeight * 0.4f) add++;
            // Each copy overlaps the previous piece by 3 pixels; with the first example, copies
            // sit at y 97, 144, 191, 238, 285 and the footer lands at 332.
            var overlap = 3f;
            var currentY = headerHeight - overlap;
            for (int i = 0; i < add; i++)
            {
                var repeat = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ALERT, "AlertViewPaperRepeat");
                mAsset_mc.addChild(repeat);
                repeat.y = currentY;
                currentY += repeatHeight - overlap;
                mRepeats.Add(repeat);
            }
            // With no copies the footer sits at headerHeight minus 3, overlapping the header.
            mFooter_mc.y = currentY;
        }

        protected override void Layout()
        {
            base.Layout();
        }

        private void AddChildren()
        {
            mHeader_mc = AsMovieClip(mAsset_mc, "header_mc");
            mFooter_mc = AsMovieClip(mAsset_mc, "footer_mc");
        }

        private MovieClip mHeader_mc;
        private MovieClip mFooter_mc;
        private List<MovieClip> mRepeats;
    }
}
