/*
 * Searches for a quick-battle opponent as soon as the screen appears. Search adds a countdown
 * view, connects PvP, and starts the hint and a countdown from the quick-battle timeout. It then
 * calls the helper's quick search with the whole selected deck object rather than its number. A
 * found opponent is converted to a list and pushed onward with the waited seconds recorded.
 * Leaving the screen always leaves the matching ticket before the base cleanup.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SearchQuickViewController : AbstractSearchViewController
    {
        /// <summary>
        /// Set by AddSearchView and cleared by RemoveSearchView. SearchSuccess drops results while
        /// it is null.
        /// </summary>
        SearchMatchingView mSearchView_mc = null;

        public SearchQuickViewController(DisplayObjectContainer container) : base(container)
        {
            Content = global::Content.PVP_READY_QUICK_BATTLE;
            this.Title = "對戰對手搜尋";
            this.mTimeOutSeconds = StaticData.Instance.QuickBattleMatchingTimeoutSeconds;
            this.ReadyType = PvPReadyType.QU;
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
                    TimeoutSearch();
                }),
                new Action(() =>
                {
                    CancelSearch();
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
            // Cancel pops back to the previous screen, which is the deck selection when the screen
            // is reached through SelectDeckQuickViewController.
            NavigationController.PopViewController();
        }

        void Search()
        {
            AddSearchView();

            ConnectPvP();

            mSearchView_mc.StartHint(HintType.PVP, 604f);
            mSearchView_mc.StartCountDown(mTimeOutSeconds);

            mSearchHelper.SearchQuick(
                UserManager.Instance.Session,
                null,
                500,
                Controller.SelectedDeck,
                opponent =>
                {
                    SearchSuccess(opponent);
                },
                apiError =>
                {
                    // Here the error is reported before the view is removed, the reverse order of
                    // the other matching screens. Either way the field ends up null.
                    OnSearchAPIError(apiError);
                    RemoveSearchView();
                }
            );
        }

        void SearchSuccess(PvPBattleOpponentModel opponent)
        {
            // Any success that arrives after the error path has removed the view ends here.
            if (mSearchView_mc == null)
            {
                return;
            }

            // Example: a 45 second timeout with 40 left records 5 seconds of matching.
            int matchingTime = mTimeOutSeconds - mSearchView_mc.Count;
            PvPSearchOpponentAPIHelper.MacthingTimeSeconds = matchingTime;

            PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
        }
    }
}
