/*
 * Shows an event coin's image inside the coin_mc clip of an EventCoinThumbnail asset. Update stops
 * any load still running, clears the current drawing and starts a coroutine that fetches the
 * coin's material from an asset bundle and draws it. Only one load is tracked at a time, so a
 * quick second Update cancels the first before it can draw over the newer coin.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
    using System.Collections;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;
    using UnityEngine;

    // ==========================================================================
    // Thumbnail of EventCoin
    // ==========================================================================

    public class EventCoinThumbnail : Thumbnail {

        private MovieClip mCoin_mc;

        private IEnumerator mLoadCoinTask;

        public EventCoinThumbnail() {
            AddChildren();
        }

        public override void Destroy() {
            StopLoadTask();
            base.Destroy();
        }

        public void Update(string eventCoinId) {
            StopLoadTask();
            // Clearing first means an empty id or a failed load leaves the coin area blank.
            mCoin_mc.graphics.clear();

            mLoadCoinTask = LoadCoinTextureAndDraw(eventCoinId);
            UnityUtils.StartCoroutine(mLoadCoinTask);
        }

        protected virtual void AddChildren() {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "EventCoinThumbnail"));
            mCoin_mc = AsMovieClip(mAsset_mc, "coin_mc");
        }

        private void StopLoadTask() {
            if (mLoadCoinTask != null) {
                UnityUtils.StopCoroutine(mLoadCoinTask);
            }
            mLoadCoinTask = null;
        }

        private IEnumerator LoadCoinTextureAndDraw(string eventCoinId) {
            // A null or empty id, or a missing coin clip, ends the task without drawing.
            if (string.IsNullOrEmpty(eventCoinId) || mCoin_mc == null) { yield break; }
            var request = AssetBundleUtils.LoadEventCoinMaterial(eventCoinId, "l");
            // A material already available is drawn at once; otherwise the task waits on the
            // request and gives up if it reports an error.
            var mat = request.GetMaterial();
            if (mat == null) {
                yield return request;
                if (request.error != null) { yield break; }
                mat = request.GetMaterial();
            }
            UniSWFUtils.DrawMaterial(mat, mCoin_mc);
        }

    }
}
