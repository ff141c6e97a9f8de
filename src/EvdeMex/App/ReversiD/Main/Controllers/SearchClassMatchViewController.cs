/*
 * Searches for a class-match opponent as soon as the screen appears. Search adds a countdown view,
 * connects PvP and starts the hint and the countdown. It then asks the search helper for one
 * opponent, passing the selected deck number and the target season and date from ReadyInfo. A
 * found opponent becomes a list that is pushed onward together with the seconds waited. An API
 * error removes the view before the base class reports it. Leaving the screen always leaves the
 * matching ticket first.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SearchClassMatchViewController : AbstractSearchViewController
    {
        /// <summary>
        /// Countdown view. It is null until AddSearchView runs and null again after
        /// RemoveSearchView, which is how SuccessSearch tells that the search was torn down.
        /// </summary>
        SearchMatchingView mSearchView_mc = null;

        public SearchClassMatchViewController(DisplayObjectContainer container) : base(container)
        {
            Content = global::Content.PVP_READY_CLASS_MATCH;
            this.Title = "對戰對手搜尋";
            // The class-match timeout starts the countdown and is also the base for the
            // waited-time sum in SuccessSearch.
            this.mTimeOutSeconds = StaticData.Instance.ClassMatchingTimeoutSeconds;
            this.ReadyType = PvPReadyType.CM;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            Search();
        }

        public override void Disappear(bool animated)
        {
            this.LeaveMatchingTicket();

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void AddSearchView()
        {
            base.AddSearchView();

            mSearchView_mc = new SearchMatchingView(
                new Action(() =>
                {
                    this.TimeoutSearch();
                }),
                new Action(() =>
                {
                    this.CancelSearch();
                })
            );

            mView_mc.addChild(mSearchView_mc);
        }

        protected override void RemoveSearchView()
        {
            if (mSearchView_mc != null)
            {
                mSearchView_mc.Destroy();
                mView_mc.removeChild(mSearchView_mc);
                mSearchView_mc = null;
            }
        }

        protected override void CancelSearch()
        {
            NavigationController.PopViewController();
        }

        void Search()
        {
            // The view has to exist before StartHint and StartCountDown below are called on it.
            AddSearchView();

            ConnectPvP();

            mSearchView_mc.StartHint(HintType.PVP, 604f);
            mSearchView_mc.StartCountDown(mTimeOutSeconds);

            mSearchHelper.SearchClassMatch(
                UserManager.Instance.Session,
                null,
                Controller.SelectedDeck.No,
                Controller.ReadyInfo.TargetSeason,
                Controller.ReadyInfo.TargetDate,
                500,
                opponent =>
                {
                    SuccessSearch(opponent);
                },
                apiError =>
                {
                    // Clearing the view first also makes any later SuccessSearch call return at
                    // its null check.
                    RemoveSearchView();

                    OnSearchAPIError(apiError);
                }
            );
        }

        void SuccessSearch(PvPBattleOpponentModel opponent)
        {
            if (mSearchView_mc == null)
            {
                return;
            }


            // Count is what the countdown has left. With a 60 second timeout and 45 left, 15 is
            // stored.
            int matchingTime = mTimeOutSeconds - mSearchView_mc.Count;
            PvPSearchOpponentAPIHelper.MacthingTimeSeconds = matchingTime;

            PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
        }
    }
}
