/*
 * Shows a popup that loads a material asynchronously and draws it centred in a fixed-size box. A
 * spinning loading indicator shows until the material arrives, and a close button sits beneath the
 * box. The constructor builds the layers, lays them out, then starts a coroutine. LoadAsset waits
 * for MaterialManager, hands the result to DrawDetail and removes the indicator on success. The
 * box size given to the constructor sets the background size, the indicator position and the
 * centring of the drawn material. Destroy tears down the layers and stops the coroutine so a late
 * load cannot draw into a removed display.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.geom;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.swf;
using pumpkin.text;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Alerts
{
    public class AssetDisplayAlert : AbstractAlert
    {
        private string mAssetPath;
        private string mAssetName;
        private Vector2 mAssetSize;
        private float mCloseButtonOffset;

        private Routine2 mLoadTask;

        private ActivityIndicator mIndicator_mc;
        private BackgroundView mAssetBg_mc;
        private MovieClip mAssetDisplay_mc;

        /// <summary>
        /// Order matters here. InitBody must create the background and indicator before Layout,
        /// because AlignAssets reads them. The load starts last so DrawDetail finds
        /// mAssetDisplay_mc already created. closeBottomOffset is extra space between the
        /// background's bottom and the footer.
        /// </summary>
        public AssetDisplayAlert(string assetPath, string assetName,
                float assetSizeW, float assetSizeH, float closeBottomOffset = 0f,
                System.Action<IAlert, int> callback = null)
            : base(callback)
        {
            mAssetPath = assetPath;
            mAssetName = assetName;
            mAssetSize = new Vector2(assetSizeW, assetSizeH);
            mCloseButtonOffset = closeBottomOffset;

            InitBody();
            Layout();
            StartLoadTask();
        }

        override public void Destroy()
        {
            RemoveAssetDisplay();
            RemoveAssetDisplayBg();
            RemoveIndicator();

            // Stopping the coroutine keeps LoadAsset from resuming and calling DrawDetail after
            // RemoveAssetDisplay has already set the display field to null.
            UnityUtils.StopCoroutine(mLoadTask);
            mLoadTask = null;

            base.Destroy();
        }

        protected override MovieClip CreateBody()
        {
            return new MovieClip();
        }

        protected override void AlignAssets()
        {
            // Centres the indicator in the box; for a 600 by 400 box it sits at (300, 200).
            mIndicator_mc.x = mAssetSize.x * 0.5f;
            mIndicator_mc.y = mAssetSize.y * 0.5f;
            mFooter_mc.y = mAssetBg_mc.y + mAssetBg_mc.height + mCloseButtonOffset;
        }

        private void InitBody()
        {
            // Children are added bottom to top, so the background is behind the drawn material and
            // the indicator is on top of both.
            AddAssetDisplayBg();
            AddAssetDisplay();
            AddCloseButton();
            AddIndicator();
        }

        private void AddAssetDisplayBg()
        {
            mAssetBg_mc = new BackgroundView(BackgroundStyle.DEBUG);
            mAssetBg_mc.width = mAssetSize.x;
            mAssetBg_mc.height = mAssetSize.y;
            mBody_mc.addChild(mAssetBg_mc);
        }

        private void RemoveAssetDisplayBg()
        {
            if (mAssetBg_mc == null)
            {
                return;
            }
            mAssetBg_mc.Destroy();
            mAssetBg_mc = null;
        }

        private void AddAssetDisplay()
        {
            mAssetDisplay_mc = new MovieClip();
            // Input is disabled on the drawn layer and its children so it never takes taps itself.
            mAssetDisplay_mc.mouseEnabled = false;
            mAssetDisplay_mc.mouseChildrenEnabled = false;
            mBody_mc.addChild(mAssetDisplay_mc);
        }

        private void RemoveAssetDisplay()
        {
            if (mAssetDisplay_mc == null)
            {
                return;
            }
            mAssetDisplay_mc.graphics.clear();
            mBody_mc.removeChild(mAssetDisplay_mc);
            mAssetDisplay_mc = null;
        }

        private void AddIndicator()
        {
            mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.LOADING);
            mBody_mc.addChild(mIndicator_mc);
            mIndicator_mc.StartAnimation();
        }

        private void RemoveIndicator()
        {
            if (mIndicator_mc == null)
            {
                return;
            }
            mIndicator_mc.StopAnimation();
            mIndicator_mc.Destroy();
            mBody_mc.removeChild(mIndicator_mc);
            mIndicator_mc = null;
        }

        private void AddCloseButton()
        {
            AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, null, true, CLOSE_LABEL);
        }

        private void StartLoadTask()
        {
            mLoadTask = Routine2.Serial(
                    LoadAsset(),
                    Routine2.Func(() =>
                    {
                    })
            );
            UnityUtils.StartCoroutine(mLoadTask);
        }

        private IEnumerator LoadAsset()
        {
            LoadMaterialOperation request = MaterialManager.LoadMaterialAsync(
                    mAssetPath + "/" + mAssetName, mAssetName);
            yield return request;
            Material mat = request.GetMaterial();
            // DrawDetail runs even for a null material and only clears the layer. The indicator is
            // removed only when a material arrived, so on a null result it stays visible.
            DrawDetail(mat);
            if (mat != null)
            {
                RemoveIndicator();
            }
        }

        private void DrawDetail(Material material)
        {
            mAssetDisplay_mc.graphics.clear();
            if (material != null)
            {
                UniSWFUtils.DrawMaterial(material, mAssetDisplay_mc);
                // Centres the drawn material in the box. A 600-wide box and a 400-wide drawing
                // give x = 100. A drawing wider than the box gets a negative offset and overhangs
                // both sides equally.
                mAssetDisplay_mc.x = (mAssetSize.x - mAssetDisplay_mc.width) * 0.5f;
                mAssetDisplay_mc.y = (mAssetSize.y - mAssetDisplay_mc.height) * 0.5f;
            }
        }
    }
}
