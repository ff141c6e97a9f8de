/*
 * Runs the first-play tribe test as a navigation stack: intro, question test, then a
 * recommendation or straight to tribe selection, ending with the chosen deck. The constructor
 * creates a download bar and starts preloading asset bundles, which runs alongside the screens.
 * The select screen's OK button is enabled once that download completes, whichever of the two
 * happens first. A null deck from the select screen restarts the test with a fresh TribeTestModel,
 * and a non-null deck goes to the owner's callback. A download failure shows an alert whose action
 * rebuilds the bar and restarts the preload.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using pumpkin.display;

    using EvdeMex.App.ReversiD.Alerts;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Main.Views;
    using EvdeMex.App.ReversiD.Main.Helpers;
    using EvdeMex.App.ReversiD.UIControls;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Common.Interfaces;
    using EvdeMex.App.ReversiD.Logger;
    using EvdeMex.App.ReversiD.Common.Models;

    public class TribeTestNavigationController : AppNavigationController
    {
        private Action<ICardDeck> mCompleteCallback;
        private TribeTestModel mTribeTest;

        // テスト結果
        private TribeTestResult mResult;
        /// <summary>
        /// 0 before a result arrives, the question number the player skipped at, or -1 when the
        /// test finished with a result; it is passed on to the select screen.
        /// </summary>
        private int mSkipQuestionNo;

        // ダウンロードView
        private DownloadBarWithCommentView mDownload_mc;

        // 種族選択画面
        private TribeTestSelectTribeViewController mSelectTribeViewController;

        // ダウンロードタスク
        private IEnumerator mDownloadTask;
        /// <summary>
        /// Checked when the select screen is pushed; OnDownloadComplete covers the case where that
        /// screen is already showing.
        /// </summary>
        private Boolean mIsDownloadComplete;

        /// <summary>
        /// The preload starts at construction, before Appear, so it runs while the intro and
        /// questions are on screen.
        /// </summary>
        public TribeTestNavigationController(DisplayObjectContainer container, Action<ICardDeck> completeCallback) : base(container, null, false)
        {
            mCompleteCallback = completeCallback;

            // ダウンロードView追加
            AddDownloadView();
            // アセットバンドルのダウンロードを開始
            StartDownloadAssetBundles();
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // Only an Appear on an empty stack loads the audio bank and SWFs and pushes the first
            // screens; later Appears leave the stack as it is.
            if (IsEmptyViewController)
            {
                MainScene.Instance.Lock(true);
                UnityUtils.StartCoroutine(Routine.Serial(
                    AssetOperationManager.CreateOperationAndWait(() => AudioUtils.LoadBank(AudioBankType.EMBED_DIAGNOSIS)),

                    LoadSwfBundles(LinkageSWF.TRIBE_TEST, LinkageSWF.MAIN_NUMBERS, LinkageSWF.MAIN_PIECE,
                                   LinkageSWF.CARD_DETAIL, LinkageSWF.CARD_DETAIL_BG,
                                   LinkageSWF.COMMON_ICON, LinkageSWF.COMMON_SKILL_ICON),

                    Routine.Func(() =>
                    {
                        MainScene.Instance.Unlock();
                        // A plain AppViewController is pushed under the intro, so the intro is not
                        // the first controller on the stack.
                        PushViewController(new AppViewController(ContentView));
                        PushViewController(new TribeTestIntroViewController(ContentView, () =>
                        {
                            PushTestViewController();
                        }));
                    }))
                );
            }
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            // サウンドアンロード
            AudioUtils.UnloadBank(AudioBankType.EMBED_DIAGNOSIS);

            // ダウンロードView解放
            RemoveDownloadView();
            // ダウンロード停止
            StopDownloadAssetBundles();

            mSelectTribeViewController = null;

            base.Destroy();
        }

        /**
         * テストView
         */
        private void PushTestViewController()
        {
            // A new model for each run, so a retry carries over no earlier answers.
            mTribeTest = new TribeTestModel();

            mResult = null;
            mSkipQuestionNo = 0;

            TribeTestViewController controller = null;
            controller = new TribeTestViewController(ContentView, mTribeTest, (int skipNo, TribeTestResult result) =>
            {
                mResult = result;
                // A null result is the skip path: the player goes to selection with the skip
                // number recorded and no recommended character.
                if (mResult == null)
                {
                    // 種族の選択へ
                    mSkipQuestionNo = skipNo;
                    PushSelectTribeViewController(null);
                }
                else
                {
                    // おすすめキャラの画面へ
                    mSkipQuestionNo = -1;
                    PushRecommendViewController();
                }
            });
            PushViewController(controller);

            // ダウンロード画面を表示
            mDownload_mc.ShowAt(mView_mc);
        }

        /**
         * おすすめViewController
         */
        private void PushRecommendViewController()
        {
            RecommendTribeViewController controller = null;
            controller = new RecommendTribeViewController(ContentView, mResult, (CharacterView character_mc) =>
            {
                // 種族の選択画面へ
                PushSelectTribeViewController(character_mc);
            });
            PushViewController(controller);
        }

        /**
         * 種族の選択ViewController
         */
        private void PushSelectTribeViewController(CharacterView character_mc)
        {
            // character_mc and mResult are null on the skip path; the full result list comes from
            // the current model.
            mSelectTribeViewController = new TribeTestSelectTribeViewController(ContentView, character_mc,
                                                                                    mTribeTest.Results, mResult, mSkipQuestionNo,
                                                                                    (ICardDeck deck) =>
            {
                // A null deck means the player chose to retake the test.
                if (deck == null)
                {
                    RetryTest();
                }
                else
                {
                    CompleteAll(deck);
                }
            });
            PushViewController(mSelectTribeViewController);

            // ダウンロード完了済みだったら「これにする！」を有効に
            if (mIsDownloadComplete)
            {
                mSelectTribeViewController.EnableOKButton();
            }
        }

        private void CompleteAll(ICardDeck deck)
        {
            if (mCompleteCallback != null)
            {
                mCompleteCallback(deck);
            }
        }

        private void RetryTest()
        {
            // RetryTest pops with PopToTopViewController and then pushes a new test, which also
            // resets mResult and mSkipQuestionNo.
            PopToTopViewController();
            PushTestViewController();
        }

        /**
         * ダウンロードビュー
         */
        private void StartDownloadAssetBundles()
        {
            // Progress and failure go to this controller; completion is handled by the bar, which
            // was given OnDownloadComplete when it was constructed.
            mDownloadTask = AssetBundlePreloader.Preload(false, OnDownloadProgress, OnDownloadFailure);
            UnityUtils.StartCoroutine(mDownloadTask);
        }

        private void StopDownloadAssetBundles()
        {
            if (mDownloadTask != null)
            {
                UnityUtils.StopCoroutine(mDownloadTask);
            }
        }

        private void AddDownloadView()
        {
            // A new bar starts at progress 0, and the completion flag is reset with it.
            mDownload_mc = new DownloadBarWithCommentView(false, OnDownloadComplete);
            mDownload_mc.Progress = 0;
            mIsDownloadComplete = false;
        }

        private void RemoveDownloadView()
        {
            if (mDownload_mc != null)
            {
                mDownload_mc.Destroy();
                mDownload_mc = null;
            }
        }

        private void OnDownloadProgress(float progress)
        {
            mDownload_mc.Progress = progress;
        }

        private void OnDownloadComplete(IProgressView downloadBarView)
        {
            mIsDownloadComplete = true;

            // ログ
            AdLogger.SendCompleteDownloadBundle();

            if (mSelectTribeViewController != null)
            {
                mSelectTribeViewController.EnableOKButton();
            }
        }

        private void OnDownloadFailure(string error, Cache.CacheErrorType cacheErrorType)
        {
            // The failed preload is stopped before the alert is shown; the alert's only handler
            // retries.
            StopDownloadAssetBundles();
            // リトライ
            AlertsFactory.CreateAssetBundleError(CameraHelper.AlertLayer, 0, 0, (IAlert sender, int index) =>
            {
                OnRetry();
            });
        }

        private void OnRetry()
        {
            // The bar is replaced rather than reset: the old one is destroyed, a fresh one is
            // shown on this controller's view, and the preload starts again.
            RemoveDownloadView();

            AddDownloadView();
            mDownload_mc.ShowAt(mView_mc);

            StartDownloadAssetBundles();
        }
    }
}
