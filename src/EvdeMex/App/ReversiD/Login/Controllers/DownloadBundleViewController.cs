/*
 * Shows a download progress bar and a hint panel, then runs a coroutine that preloads asset
 * bundles and reports its progress to the bar. When the `isOpening` flag is set, it also warms up
 * battle resources, and the preload is scaled so it fills only part of the bar. The coroutine
 * starts with StartDownloadAssetBundles and can be cancelled with StopDownloadAssetBundles. Two
 * handlers end the job: OnDownloadComplete and OnDownloadError. Both drop the frame rate back to
 * low, unlock the stage and invoke the matching caller callback.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Cache;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using System;
using System.Collections;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Login.Controllers
{
    public class DownloadBundleViewController
    {
        private Action mSucceedCallback = null;
        private Action<string, CacheErrorType> mFailureCallback = null;
        private DisplayObjectContainer mContainer_mc = null;
        private IProgressView mDownload_mc = null;
        private HintPalletView mHintPallete_mc = null;
        private bool mIsOpening = false;
        /// <summary>
        /// Keeps the running enumerator so that StopDownloadAssetBundles stops the same coroutine
        /// instance that was started.
        /// </summary>
        private IEnumerator mDownloadTask = null;
        /// <summary>
        /// Set by OnDownloadError and reset on each start; it is what stops the opening warm-up
        /// steps from running after a failed preload.
        /// </summary>
        private bool mDownloadFailed = false;
        public DownloadBundleViewController(DisplayObjectContainer container, bool hasBanners, bool isOpening, Action succeedCallback, Action<string, CacheErrorType> failureCallback)
        {

            mIsOpening = isOpening;

            mContainer_mc = container;
            mSucceedCallback = succeedCallback;
            mFailureCallback = failureCallback;

            // Both bar variants get OnDownloadComplete, so success is reported through the
            // progress view and not by the coroutine itself.
            mDownload_mc = isOpening
                ? (IProgressView)new DownloadBarWithCommentView(isOpening, OnDownloadComplete)
                : new DownloadBarView(OnDownloadComplete);

            mDownload_mc.ShowAt(mContainer_mc.stage);

            mHintPallete_mc = new HintPalletView(HintType.ALL);

            // The hint panel sits above the download bar and, when banners are shown, above a
            // banner strip of 246 scaled units. For example, a hint height of 100 and a bar height
            // of 80 with no banners give y = STAGE_H - 180.
            var yPos = mHintPallete_mc.height
                + (hasBanners ? 246f * LayoutUtils.SCALE_X : 0f)
                + mDownload_mc.height;

            mHintPallete_mc.y = LayoutUtils.STAGE_H - yPos;
        }

        public bool IsOpening
        {
            get
            {
                return mIsOpening;
            }
        } 

        public void Destroy()
        {
            mDownload_mc.Destroy();
            mHintPallete_mc.Destroy();

            // Replaced with no-op delegates instead of null, so a late call from the view or the
            // coroutine does nothing rather than throwing.
            mSucceedCallback = () => { };
            mFailureCallback = (error, cacheErrorType) => { };
            mContainer_mc = null;
        }

        public void StartDownloadAssetBundles()
        {
            mDownloadFailed = false;
            mDownloadTask = DownloadAssetBundlesRoutine();
            UnityUtils.StartCoroutine(mDownloadTask);
        }

        public void StopDownloadAssetBundles()
        {
            // Null before the first start, so calling stop early is ignored.
            if (mDownloadTask != null)
            {
                UnityUtils.StopCoroutine(mDownloadTask);
            }
        }

        public float DonwloadPlateHeight
        {
            get
            {
                return mDownload_mc.height;
            }
        }

        private IEnumerator DownloadAssetBundlesRoutine()
        {
            yield return new WaitForSeconds(0.5f); //Wait 0.5 sec when showed.
            // Returned to low by both OnDownloadError and OnDownloadComplete.
            FPSManager.ChangeFPS(FPS.HIGH);

            // Tips are shown only outside the opening flow; the request is polled once per frame
            // until it stops waiting.
            if (!mIsOpening)
            {
                var tipsReq = AssetBundleUtils.LoadTips();
                while (tipsReq.keepWaiting)
                {
                    yield return null;
                }

                mHintPallete_mc.ShowAt(tipsReq.GetAsset<TextAsset>(), mContainer_mc.stage);
            }

            // In the opening flow the preload fills only 70% of the bar, leaving room for the
            // warm-up steps. For example, a reported 0.5 is shown as 0.35.
            yield return AssetBundlePreloader.Preload(mIsOpening, (percent) =>
            {
                if (mIsOpening)
                {
                    percent *= 0.7f;
                }

                Progress(percent);
            }, OnDownloadError);
            // Runs once Preload has finished, whether or not OnDownloadError was called during it.
            AssetBundleCacheManager.SaveAssetBundleCacheVersions();

            if (mIsOpening && !mDownloadFailed)
            {
                // Serial runs each step in order, with a fixed progress mark between steps: 0.72,
                // 0.74, 0.76 and 0.86, then 1.0 once the last battle bundles are initialized.
                yield return Routine2.Serial(
                    Routine2.Func(() =>
                    {
                        MainBattleBridge.SetFirstPlayInfo();
                    }),

                    Routine2.Func(() =>
                    {
                        Progress(0.72f);
                    }),

                    MainBattleBridge.GetGameBoardDef(mContainer_mc.stage),

                    Routine2.Func(() =>
                    {
                        Progress(0.74f);
                    }),

                    BattleWarmup.InitializeSwfBundles_OpeningBattle(),

                    Routine2.Func(() =>
                    {
                        Progress(0.76f);
                    }),

                    BattleWarmup.InitializeSwfBundles_PreBattleCommon(),

                    Routine2.Func(() =>
                    {
                        Progress(0.86f);
                    }),


                    BattleWarmup.InitializeSwfBundles_BattleCommon(),

                    Routine2.Func(() =>
                    {
                        Progress(1.0f);
                    })
                    );
            }
        }

        private void Progress(float percent)
        {
            // Guards progress updates that arrive while no bar exists.
            if (mDownload_mc != null)
            {
                mDownload_mc.Progress = percent;
            }
        }

        private void OnDownloadError(string error, CacheErrorType cacheErrorType)
        {
            // The flag is set before the caller is notified, so the coroutine sees it when it
            // reaches the opening check.
            mDownloadFailed = true;
            FPSManager.ChangeFPS(FPS.LOW);
            UnlockStage();
            mFailureCallback(error, cacheErrorType);
        }

        private void OnDownloadComplete(IProgressView downloadBarView)
        {
            FPSManager.ChangeFPS(FPS.LOW);
            UnlockStage();
            mSucceedCallback();
        }

        private void LockStage()
        {
            if (mContainer_mc != null)
            {
                ApplicationUtils.LockStage(mContainer_mc.stage, true, true);
            }
        }

        private void UnlockStage()
        {
            // After Destroy clears the container, unlocking is skipped.
            if (mContainer_mc != null)
            {
                ApplicationUtils.UnlockStage(mContainer_mc.stage);
            }
        }
    }
}
