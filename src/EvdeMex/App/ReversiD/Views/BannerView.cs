/*
 * Shows one banner image at a fixed size, with a loading spinner until the image arrives and, for
 * timed banners, a footer showing the end time. The image is first requested from ImageStore. If
 * it is not ready, the view waits for ImageStoreEvent and draws the image whose url matches the
 * current banner. Update tears down the previous banner's drawing, footer and button before
 * building the new ones. Destroy unsubscribes from the store.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using System;

namespace EvdeMex.App.ReversiD.Views
{
    public class BannerView : AppDisplayObjectContainer
    {
        private Vector2 mBannerSize;
        private MovieClip mBanner_mc;
        private RotationMessageDurationView mFooter_mc;
        private UIButton mButton;
        private ActivityIndicator mIndicator_mc;
        private System.Action<IBanner> mSelectCallback;

        public BannerView(Vector2 size, System.Action<IBanner> selectCallback)
        {
            mBannerSize = size;
            mSelectCallback = selectCallback;
            mBanner_mc = new MovieClip();
            addChild(mBanner_mc);
            // Subscribed for the view's whole lifetime; Destroy removes the handler so the shared
            // store stops calling into this view.
            ImageStore.Instance.ImageStoreEvent += OnImageStore;
        }

        public IBanner Banner { get; private set; }

        public override void Destroy()
        {
            ImageStore.Instance.ImageStoreEvent -= OnImageStore;
            Reset();
            RemoveIndicator();
            base.Destroy();
        }

        public void Update(IBanner nweBanner)
        {
            // Reset clears the previous drawing, footer and button but keeps the spinner, which
            // AddIndicator then reuses.
            Reset();
            Banner = nweBanner;
            SetButton();
            AddFooter();
            AddIndicator();
            // A null result means the image is not loaded yet; the spinner stays until
            // OnImageStore delivers it.
            SetMaterial(ImageStore.Instance.GetImage(Banner.BannerUrl));
        }

        public void SetMaterial(Material material)
        {
            // Null leaves the current drawing and the spinner as they are.
            if (material == null)
            {
                return;
            }
            UniSWFUtils.DrawMaterial(material, mBanner_mc);
            // The drawn material is stretched to the fixed banner size whatever its own
            // dimensions.
            mBanner_mc.width = mBannerSize.x;
            mBanner_mc.height = mBannerSize.y;
            RemoveIndicator();
        }

        public void Clear()
        {
            mBanner_mc.graphics.clear();
        }

        private void Reset()
        {
            Clear();
            RemoveFooter();
            DestroyButton();
        }

        private void SetButton()
        {
            // A button is made only when the banner has a web url and a callback was given;
            // otherwise taps do nothing.
            if (!string.IsNullOrEmpty(Banner.WebUrl) && mSelectCallback != null)
            {
                mButton = new UIButton(this, (sender) =>
                {
                    mSelectCallback(Banner);
                }, null);
            }
        }

        private void AddFooter()
        {
            if (Banner.HasDuration)
            {
                // Passes the banner height minus 40 and the banner width, then the end time from
                // Banner.ToTime.
                mFooter_mc = new RotationMessageDurationView(null, mBannerSize.y - 40f, mBannerSize.x);
                mFooter_mc.Update(ColorUtils.HexToColor(0x1D9577), Banner.ToTime);
                addChild(mFooter_mc);
            }
        }

        private void RemoveFooter()
        {
            if (mFooter_mc != null)
            {
                mFooter_mc.Destroy();
                mFooter_mc = null;
            }
        }

        private void DestroyButton()
        {
            if (mButton != null)
            {
                mButton.Destroy();
                mButton = null;
            }
        }

        private void OnImageStore(object sender, ImageStoreEventArgs args)
        {
            // Events for other urls, or events arriving before any banner is set, are ignored.
            if (Banner == null || args.Url != Banner.BannerUrl)
            {
                return;
            }
            SetMaterial(args.Mat);
        }

        private void AddIndicator()
        {
            if (mIndicator_mc != null)
            {
                return;
            }
            mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.LOADING);
            addChild(mIndicator_mc);
            // The spinner is centered on the banner area and started right away.
            mIndicator_mc.x = mBannerSize.x * 0.5f;
            mIndicator_mc.y = mBannerSize.y * 0.5f;
            mIndicator_mc.StartAnimation();
        }

        private void RemoveIndicator()
        {
            if (mIndicator_mc != null)
            {
                mIndicator_mc.Destroy();
                removeChild(mIndicator_mc);
                mIndicator_mc = null;
            }
        }
    }
}
