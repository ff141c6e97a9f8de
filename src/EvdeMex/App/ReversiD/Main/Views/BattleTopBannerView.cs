/*
 * Runs a looping, snapping carousel of top banners and keeps a static texture cache that the item
 * views poll. URL banners are cached from ImageStore: at once if the image is already there,
 * otherwise when ImageStoreEvent reports their URL. Bundle banners are loaded from an asset
 * bundle. Setup must be called before UpdateBanners, and Destroy unsubscribes from the ImageStore
 * event.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.UGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BattleTopBannerView : UGUIView
    {
        /// <summary>
        /// Static and shared by every instance. Keys come from GetTextureName: a URL, or
        /// "bundle/asset".
        /// </summary>
        private static Dictionary<string, Texture> mLoadedTextures = new Dictionary<string, Texture>();

        private UnityAction<ITopBanner> mBannerSelectCallback;
        private InfiniteScroll mInfiniteScroll;
        private ScrollRectSnap mScrollSnap;
        private List<ITopBanner> mBanners = new List<ITopBanner>();
        /// <summary>
        /// Banners whose texture is still being fetched, so that repeated cell updates do not start
        /// duplicate loads.
        /// </summary>
        private HashSet<ITopBanner> mLoadingBanners = new HashSet<ITopBanner>();

        public bool SnapEnabled
        {
            get { return mScrollSnap != null && mScrollSnap.enabled; }
            set
            {
                if (mScrollSnap != null)
                {
                    mScrollSnap.enabled = value;
                }
            }
        }

        public void Setup(UnityAction<ITopBanner> bannerSelectCallback)
        {
            Setup();
            mBannerSelectCallback = bannerSelectCallback;
            mInfiniteScroll = this.GetChildByName<InfiniteScroll>("ScrollRect");
            mScrollSnap = mInfiniteScroll.GetComponent<ScrollRectSnap>();
            // Subscribes to a singleton event, so the handler stays registered until Destroy
            // removes it.
            ImageStore.Instance.ImageStoreEvent += OnImageStore;
        }

        public void Destroy()
        {
            ImageStore.Instance.ImageStoreEvent -= OnImageStore;
        }

        public void UpdateBanners(List<ITopBanner> bannerList)
        {
            mBanners = bannerList;
            mInfiniteScroll.Setup<BattleTopBannerItemView>(SetupBannerItem, UpdateBannerItem);
            mInfiniteScroll.enabled = true;
            mScrollSnap.Setup();
            mScrollSnap.enabled = true;
        }

        public static bool TryGetLoadedTexture(string textureName, out Texture texture)
        {
            return mLoadedTextures.TryGetValue(textureName, out texture);
        }

        public static string GetTextureName(ITopBanner banner)
        {
            // An empty bundle name falls back to the URL; for example, bundle "ev" with asset
            // "b01" gives "ev/b01".
            var textureName = string.IsNullOrEmpty(banner.BannerBundleName) ? banner.BannerUrl : banner.BannerBundleName + "/" + banner.BannerAssetName;
            return textureName;
        }

        public static void ClearLoadedTextures()
        {
            mLoadedTextures.Clear();
        }

        private void SetupBannerItem(Component component)
        {
            var bannerItem = component as BattleTopBannerItemView;
            bannerItem.Setup(mBannerSelectCallback);
        }

        private void UpdateBannerItem(int index, Component component)
        {
            var bannerItem = component as BattleTopBannerItemView;

            // With no banners every cell is hidden. With exactly one banner only index 0 is shown,
            // so a lone banner is not repeated around the loop.
            if (mBanners.Count == 0 || (mBanners.Count == 1 && index != 0))
            {
                bannerItem.gameObject.SetActive(false);
                return;
            }

            index = GetLoopIndex(index, mBanners.Count);
            var banner = mBanners[index];
            // Started on every cell update; LoadBanner returns at once if the texture is already
            // cached or loading.
            StartCoroutine(LoadBanner(banner));

            bannerItem.UpdateBanner(banner);
        }

        /// <summary>
        /// Wraps any index, including negative ones, into 0..max-1; for example, -1 with max 3
        /// gives 2, and 4 gives 1. Returns -1 when max is 0.
        /// </summary>
        private static int GetLoopIndex(int index, int max)
        {
            if (max == 0)
            {
                return -1;
            }

            int loopIndex = index % max;

            if (loopIndex < 0)
            {
                loopIndex += max;
            }

            return loopIndex;
        }

        private IEnumerator LoadBanner(ITopBanner banner)
        {
            string textureName = GetTextureName(banner);

            if (mLoadedTextures.ContainsKey(textureName) || mLoadingBanners.Contains(banner))
            {
                yield break;
            }

            mLoadingBanners.Add(banner);

            if (string.IsNullOrEmpty(banner.BannerBundleName))
            {
                var image = ImageStore.Instance.GetImage(banner.BannerUrl);

                // If the image is not yet available, the banner stays marked as loading until
                // OnImageStore receives its URL.
                if (image != null)
                {
                    mLoadedTextures[textureName] = image.mainTexture;
                    mLoadingBanners.Remove(banner);
                }

                yield break;
            }
            else
            {
                var req = AssetBundleUtils.LoadEventBanner(banner.BannerAssetName);
                yield return req;
                var texture = req.GetAsset<Texture>();

                // A null texture is not cached, but the banner is still unmarked below, so a later
                // cell update tries again.
                if (texture != null)
                {
                    mLoadedTextures[textureName] = texture;
                }
            }

            mLoadingBanners.Remove(banner);
        }

        /// <summary>
        /// Matches the first banner with the reported URL. A null material only clears the loading
        /// mark, so a later update can retry.
        /// </summary>
        private void OnImageStore(object sender, ImageStoreEventArgs args)
        {
            var banner = mBanners.Find((b) => b.BannerUrl == args.Url);

            if (banner == null)
            {
                return;
            }

            if (args.Mat != null)
            {
                var textureName = GetTextureName(banner);
                mLoadedTextures[textureName] = args.Mat.mainTexture;
            }

            mLoadingBanners.Remove(banner);
        }
    }
}
