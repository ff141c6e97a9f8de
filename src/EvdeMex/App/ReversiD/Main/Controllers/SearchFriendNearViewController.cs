/*
 * Searches for nearby players as soon as the screen appears. Appear first leaves any matching
 * ticket, then connects PvP, adds a countdown view and starts the nearby search with the PvP group
 * from ReadyInfo. Results arrive as a list that is pushed onward with its own ticket, after the
 * waited seconds are stored. An API error removes the view and is reported by the base class. The
 * ticket is left again on Destroy rather than on Disappear.
 */
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SearchFriendNearViewController : AbstractSearchViewController
    {
        SearchFriendNearView mSearchView_mc = null;

        public SearchFriendNearViewController(DisplayObjectContainer container) : base(container)
        {
            Content = global::Content.PVP_SEARCH_FRIEND_NEAR;
            this.Title = "對戰對手搜尋";
            this.ReadyType = PvPReadyType.FN;
            // This screen uses its own nearby timeout, which starts the countdown and is the base
            // of the waited-time sum.
            mTimeOutSeconds = StaticData.Instance.FriendNearTimeoutSeconds;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // This runs before the new search, so any ticket still held from earlier is released
            // first.
            LeaveMatchingTicket();

            // Reachable by the invite of a player it finds (its list invites), as the direct search.
            ConnectPvP();

            AddSearchView();
            Search();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            LeaveMatchingTicket();

            base.Destroy();
        }

        protected override void AddSearchView()
        {
            base.AddSearchView();

            mSearchView_mc = new SearchFriendNearView(
                () =>
                {
                    TimeoutSearch();
                },
                () =>
                {
                    // Cancel goes to the base CancelReady rather than popping the screen as the
                    // matching screens do.
                    CancelReady();
                }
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

        void Search()
        {
            mSearchView_mc.StartHint(HintType.PVP, 604f);
            mSearchView_mc.StartCountDown(mTimeOutSeconds);

            // A missing ReadyInfo sends a null group instead of reading PvPGroup.
            mSearchHelper.SearchNear(
                Controller.ReadyInfo == null ? null : Controller.ReadyInfo.PvPGroup,
                opponents =>
                {
                    SuccessSearch(opponents);
                },
                apiError =>
                {
                    RemoveSearchView();
                    OnSearchAPIError(apiError);
                }
            );
        }

        void SuccessSearch(PvPBattleOpponentListModel opponents)
        {
            // Stored as a double. For example, a timeout of 30 with 12 left records 18.
            double answerTimeSeconds = mTimeOutSeconds - mSearchView_mc.Count;
            PvPSearchOpponentAPIHelper.MacthingTimeSeconds = answerTimeSeconds;

            PushOpponentListIfRequired(ReadyType, opponents, opponents.Ticket);
        }
    }
}
