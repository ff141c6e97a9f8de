/*
 * Searches for a cup opponent in the current battle area as soon as the screen appears, using the
 * colosseum timeout setting for its countdown. Search adds the countdown view, connects PvP,
 * starts the hint and the countdown, and calls the helper's cup search with the area id and the
 * selected deck number. On success the opponent is converted to a list and pushed onward, with the
 * waited seconds recorded. On an API error the view is removed first and then the base class
 * reports the error. Disappearing leaves the matching ticket.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SearchCupViewController : AbstractSearchViewController
    {
        SearchMatchingView mSearchView_mc = null;

        public SearchCupViewController(DisplayObjectContainer container) : base(container)
        {
            Content = global::Content.PVP_READY_CUP;
            this.Title = "對戰對手搜尋";

            this.ReadyType = PvPReadyType.CP;
            // The cup search shares the colosseum timeout value rather than having a cup-specific
            // one.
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
            // The null guard means a second removal, or a removal before the view exists, does
            // nothing.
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

            mSearchHelper.SearchCup(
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
                    // After this the field is null, so a success that arrives later stops at the
                    // null check in SuccessSearch.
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


            // The waited time is the timeout minus what the countdown still shows. For example, 90
            // minus 75 gives 15.
            int matchingTime = mTimeOutSeconds - mSearchView_mc.Count;
            PvPSearchOpponentAPIHelper.MacthingTimeSeconds = matchingTime;

            PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
        }
    }
}
