/*
 * Builds the footer strip that holds a sliding banner carousel and pins it to the bottom of the
 * visible area, excluding the profile header and nav bar. Artwork is laid out in a 1024-wide
 * design space and scaled to the visible width. A banner chosen in the carousel is passed to the
 * callback given at construction.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BannerFooterView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Footer heights in design space; the short one applies when there is no list or at most
        /// one banner.
        /// </summary>
        private const float PSD_FOOTER_HEIGHT = 292.0f;
        private const float PSD_SHORT_FOOTER_HEIGHT = 271;

        private List<IBanner> mBannerList;
        private System.Action<IBanner> mBannerSelectCallback;

        private SlideBannerView mSlideBanner_mc;
        private MovieClip mBase_mc;

        public BannerFooterView(List<IBanner> bannerList, System.Action<IBanner> bannerSelectCallback)
        {
            mBannerList = bannerList;
            mBannerSelectCallback = bannerSelectCallback;
            AddChildren();
            Layout();
        }

        public float BaseHeight
        {
            get
            {
                var baseHeight = (mBannerList == null || mBannerList.Count <= 1) ? PSD_SHORT_FOOTER_HEIGHT : PSD_FOOTER_HEIGHT;
                // Converted to screen pixels by the asset's scale: with scaleX 0.75, two banners
                // give 292 × 0.75 = 219 and one banner gives 271 × 0.75 = 203.25.
                return baseHeight * mAsset_mc.scaleX;
            }
        }

        public override void Destroy()
        {
            RemoveSlideBanner();
            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
            var visibleRect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            // Ratio of the visible width to the 1024-wide design.
            var psdScale = visibleRect.width / 1024.0f;
            Scale(mAsset_mc, psdScale);
            // Centers horizontally using the base clip's scaled width.
            mAsset_mc.x = (LayoutUtils.STAGE_W - mBase_mc.width * psdScale) * 0.5f;
            // Puts the footer's bottom one pixel past the visible rect's bottom edge, so it
            // depends on BaseHeight being computed after scaling.
            mAsset_mc.y = visibleRect.yMax + 1.0f - BaseHeight;
        }
    

        private void AddChildren()
        {
            AddAsset();
            mBase_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "BannerFooterView");
            mAsset_mc.addChild(mBase_mc);
            AddSlideBanner();
        }

        private void AddSlideBanner()
        {
            // Passes the carousel a 936×216 size and 5.0, and forwards each chosen banner to
            // mBannerSelectCallback.
            mSlideBanner_mc = new SlideBannerView(mBannerList, new Vector2(936, 216) , 5.0f, (banner) => mBannerSelectCallback(banner));
            mAsset_mc.addChild(mSlideBanner_mc);
            mSlideBanner_mc.x = 214;
            mSlideBanner_mc.y = 31;
        }

        private void RemoveSlideBanner()
        {
            if (mSlideBanner_mc != null) {
                mSlideBanner_mc.Destroy();
                mSlideBanner_mc = null;
            }
        }
    }
}
