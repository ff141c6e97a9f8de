/*
 * Shows the detail of one class-match season report and can push the ranking screen for the same
 * report. On appear the main scene is locked while the report detail is fetched, then unlocked,
 * and a new detail view is built from the result. The view's callback pushes a
 * ClassMatchRankingViewController. The fetched detail is kept, so later appears reuse it without a
 * second request. If the fetch fails, the scene is unlocked and an alert is shown; dismissing it
 * pops this controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SeasonReportDetailViewController : AppViewController
    {
        /// <summary>
        /// Kept after the first fetch; its becoming non-null is also what ends the wait loop in
        /// RetrieveReportDetail.
        /// </summary>
        private ImmutableSeasonReportDetailModel mSeasonReportDetail;
        SeasonReportDetailView mDetailView_mc;

        /// <summary>
        /// Its Season selects the detail to request, and it is handed on unchanged to the ranking
        /// screen.
        /// </summary>
        private ISeasonReport mSeasonReport;

        public SeasonReportDetailViewController(pumpkin.display.DisplayObjectContainer container, ISeasonReport seasonReport) : base(container)
        {
            Content = Content.CLASS_MATCH_SEASON_REPORT;
            Title = "賽季報告";

            this.mSeasonReport = seasonReport;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
            RemoveDetailView();
        }

        public override void Destroy()
        {
            RemoveDetailView();
            base.Destroy();
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.BLUE;
        }

        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.CLASS_MATCH;
        }

        private void StartAppearTask()
        {
            // The lock covers only the fetch; the final step unlocks before building the view.
            MainScene.Instance.Lock(true);
            RunAppearTask(new IEnumerator[] {
                RetrieveReportDetail(),
                Routine.Func(() => {
                    MainScene.Instance.Unlock();
                    AddDetailView();
                })
            });
        }

        private void AddDetailView()
        {
            // A new view is built on each appear and destroyed in RemoveDetailView, so nothing is
            // shared between instances.
            mDetailView_mc = new SeasonReportDetailView(mSeasonReportDetail, () => {
                PushRankingViewController();
            });
            mView_mc.addChild(mDetailView_mc);
        }

        private void RemoveDetailView()
        {
            // The null check lets both Disappear and Destroy call this; whichever runs second does
            // nothing.
            if (mDetailView_mc != null)
            {
                mDetailView_mc.Destroy();
                mView_mc.removeChild(mDetailView_mc);
                mDetailView_mc = null;
            }
        }

        void PushRankingViewController()
        {
            var viewController = new ClassMatchRankingViewController(mContainer_mc, mSeasonReport);
            NavigationController.PushViewController(viewController);
        }

        IEnumerator RetrieveReportDetail()
        {
            // Returns at once when the detail is already loaded, as on a second appear.
            if (mSeasonReportDetail != null) yield break;

            var api = new ClassMatchSeasonReportDetailAPI(UserManager.Instance.Session);
            api.RegisterCallback(delegate (AppAPI sender, ImmutableSeasonReportDetailModel detail) {
                mSeasonReportDetail = detail;
            }, delegate (AppAPI sender, APIError apiError) {
                // The scene is unlocked here because the appear task's unlocking step cannot run
                // while the detail is still null.
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate (IAlert alert, int index) {
                    NavigationController.PopViewController();
                }, "關閉");
            });
            // Yields each frame after sending until the success callback stores the detail.
            api.Send(mSeasonReport.Season);
            while (mSeasonReportDetail == null) yield return null;
        }
    }
}
