/*
 * Image view that shows a material's texture. It can show a spinner while the image loads and can
 * become a button. SetMaterial draws the texture, fades the whole banner in and removes the
 * spinner. Destroy clears the image and the spinner. The second constructor adds a tinted
 * rectangle of fixed size; the image is then stretched to that size and the spinner is centred on
 * it.
 */
using System;

using UnityEngine;

using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// 画像を表示するベースクラス
    /// </summary>
    public class Banner : AppDisplayObjectContainer
    {
        protected UIButton mButton;
        protected ActivityIndicator mIndicator_mc;

        float mFadeTime;

        MovieClip mImage_mc;
        MovieClip mBase_mc;
        /// <summary>
        /// ImageView
        /// </summary>
        /// <param name="bannerURL">Banner UR.</param>
        /// <param name="fadeTime">Fade time.</param>
        public Banner(string bannerURL, float fadeTime = 0.2f)
        {
            BannerURL = bannerURL;
            mFadeTime = fadeTime;
            // The image clip is added after any base, so it draws above it.
            mImage_mc = new MovieClip();
            addChild(mImage_mc);
        }

        public Banner(string bannerURL, float sizeW, float sizeH, Color baseColor, float fadeTime = 0f)
        {
            BannerURL = bannerURL;
            mFadeTime = fadeTime;
            // A white rectangle tinted by baseColor serves as the sized backdrop.
            mBase_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
            mBase_mc.colorTransform = baseColor;
            addChild(mBase_mc);
            mBase_mc.width = sizeW;
            mBase_mc.height = sizeH;

            mImage_mc = new MovieClip();
            addChild(mImage_mc);
        }
        
        public override void Destroy()
        {
            SetMaterial(null);
            RemoveIndicator();
            base.Destroy();
        }

        public ActivityIndicator ShowIndicator()
        {
            
            // Repeat calls return the spinner that is already showing and create no second one.
            if (mIndicator_mc != null)
            {
                return mIndicator_mc;
            }

            if (mBase_mc == null)
            {
                AddIndicator(0,0);
            }
            else
            {
                // It is centred on the base: a 200 by 100 base puts the spinner at (100, 50).
                AddIndicator(mBase_mc.width * 0.5f, mBase_mc.height * 0.5f);
            }

            return mIndicator_mc;
        }

        public ActivityIndicator ShowIndicator(float x, float y)
        {
            if (mIndicator_mc != null)
            {
                return mIndicator_mc;
            }

            AddIndicator(x, y);
            return mIndicator_mc;
        }

        /// <summary>
        /// ボタン表示
        /// </summary>
        public void SetUpButton(Action<Banner> selectedCallback)
        {
            // Only the first call wires a button; later callbacks are ignored.
            if (mButton != null)
            {
                return;
            }
            
            mButton = new UIButton(this, (sender) =>
                {
                    // The callback receives this banner rather than the button.
                    selectedCallback(this);
                });
        }

        public UIButton Button
        {
            get { return mButton; }
        }

        public bool Enabled
        {
            get
            {
                // With no button, Enabled reads false and ignores writes.
                if (mButton == null)
                {
                    return false;
                }
                return mButton.Enabled;
            }
            set
            {
                if (mButton == null)
                {
                    return;
                }
                mButton.Enabled = value;
            }
        }


        #region public properties

        public string BannerURL { get; private set; }

        public void SetMaterial(Material material)
        {
            // The old drawing is always cleared, so passing null leaves the image blank, as
            // Destroy does.
            mImage_mc.graphics.clear();

            if (material == null)
            {
                return;
            }

            // The full texture, UV 0 to 1, is drawn at its own pixel size before any stretching
            // below.
            var r = new Rect(0,0,material.mainTexture.width,material.mainTexture.height);
            mImage_mc.graphics.drawRectUV(material, new Rect(0, 0, 1, 1), r);

            if (mButton != null)
            {
                Enabled = mButton.Enabled;
            }

            // With a base present, the image is stretched to fill it.
            if (mBase_mc != null)
            {
                mImage_mc.width = mBase_mc.width;
                mImage_mc.height = mBase_mc.height;
            }

            // 背景画像表示
            FadeIn(this, mFadeTime, 0f, true);
            // The spinner is removed once the image is drawn.
            RemoveIndicator();
        }

        /// <summary>
        /// 画像サイズを変更
        /// </summary>
        /// <param name="w">The width component.</param>
        /// <param name="h">The height component.</param>
        public void SetImageSize(float w, float h)
        {
            if (mImage_mc != null)
            {
                mImage_mc.width = w;
                mImage_mc.height = h;
            }
        }
        
        #endregion

        #region protected methods

        protected void AddIndicator(float x, float y)
        {
            // Any existing spinner is removed first, so only one spinner is ever a child.
            RemoveIndicator();

            mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.LOADING);
            addChild(mIndicator_mc);

            mIndicator_mc.x = x;
            mIndicator_mc.y = y;
            mIndicator_mc.StartAnimation();
        }

        protected void RemoveIndicator()
        {
            if (mIndicator_mc != null)
            {
                // The spinner is destroyed, then detached, then forgotten, so ShowIndicator can
                // create a fresh one later.
                mIndicator_mc.Destroy();
                removeChild(mIndicator_mc);
                mIndicator_mc = null;
            }
        }

        #endregion
    }
}
