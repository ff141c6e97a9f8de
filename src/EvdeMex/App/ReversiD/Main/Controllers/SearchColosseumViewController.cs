/*
 * Searches for a colosseum opponent in the current battle area as soon as the screen appears.
 * Search builds a countdown view, connects PvP and starts the hint and the countdown. It then asks
 * the search helper for one opponent using TargetBattleArea.Id and the selected deck number. A
 * found opponent becomes a list that is pushed onward with the seconds waited. An API error
 * removes the view and is reported by the base class, and one status also moves the user to the
 * battle top screen. Leaving the screen leaves the matching ticket before the base class runs.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SearchColosseumViewController : AbstractSearchViewController
    {
        /// <summary>
        /// Null before AddSearchView and after RemoveSearchView. SuccessSearch returns early while
        /// it is null.
        /// </summary>
        SearchMatchingView mSearchView_mc = null;

        public SearchColosseumViewController(DisplayObjectContainer container) : base(container)
        {
            Content = global::Content.PVP_READY_COLOSSEUM;
            this.Title = "對戰對手搜尋";

            this.ReadyType = PvPReadyType.CS;
            // The countdown starts from this value, and SuccessSearch subtracts the remaining
            // count from it.
            this.mTimeOutSeconds = StaticData.Instance.ColosseumMatchingTimeoutSeconds;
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
            AddSearchView();

            ConnectPvP();

            mSearchView_mc.StartHint(HintType.PVP, 604f);
            mSearchView_mc.StartCountDown(mTimeOutSeconds);

            mSearchHelper.SearchColosseum(
                UserManager.Instance.Session,
                TargetBattleArea.Id,
                null,
                Controller.SelectedDeck.No,
                500,
                opponent =>
                {
                    SuccessSearch(opponent);
                },
                apiError =>
                {
                    RemoveSearchView();

                    // When OnSearchAPIError runs this callback, only
                    // ERRORS_PVPBATTLE_CLASSUNDECIDED switches to the PvP battle tab at its top
                    // content. Other statuses do nothing more here.
                    OnSearchAPIError(apiError, () =>
                    {
                        if (apiError.Status == APIStatus.ERRORS_PVPBATTLE_CLASSUNDECIDED)
                        {
                            MainSceneHelper.SelectTab(TabContent.PVP_BATTLE, content: global::Content.BATTLE_TOP);
                        }
                    });
                }
            );
        }

        void SuccessSearch(PvPBattleOpponentModel opponent)
        {
            if (mSearchView_mc == null)
            {
                return;
            }


            // Example: a timeout of 90 with 30 seconds left on the count stores 60 as the matching
            // time.
            int matchingTime = mTimeOutSeconds - mSearchView_mc.Count;
            PvPSearchOpponentAPIHelper.MacthingTimeSeconds = matchingTime;

            PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
        }
    }
}
