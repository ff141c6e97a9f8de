/*
 * Searches for a custom-battle opponent in the current battle area as soon as the screen appears.
 * Search adds a countdown view, connects PvP, and starts the hint and a countdown from the
 * colosseum timeout setting. It then calls the helper's custom-battle search with the area id and
 * the selected deck number. A found opponent is converted to a list and pushed onward after the
 * waited seconds are stored in PvPSearchOpponentAPIHelper. An API error removes the view before
 * the base class reports it. Every disappearance leaves the matching ticket before the base
 * cleanup.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SearchCustomBattleViewController : AbstractSearchViewController
    {
        SearchMatchingView mSearchView_mc = null;

        public SearchCustomBattleViewController(DisplayObjectContainer container) : base(container)
        {
            Content = global::Content.PVP_READY_CUSTOM_BATTLE;
            this.Title = "對戰對手搜尋";

            this.ReadyType = PvPReadyType.CB;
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

            // A timeout from the view goes to the base TimeoutSearch. A cancel goes to the
            // CancelSearch override below, which pops this screen.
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
            // Cancelling pops back to the screen that pushed this one, which is
            // SelectDeckCustomBattleViewController when the screen is reached through it.
            NavigationController.PopViewController();
        }

        void Search()
        {
            AddSearchView();

            ConnectPvP();

            mSearchView_mc.StartHint(HintType.PVP, 604f);
            mSearchView_mc.StartCountDown(mTimeOutSeconds);

            mSearchHelper.SearchCustomBattle(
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

                    OnSearchAPIError(apiError);
                }
            );
        }

        void SuccessSearch(PvPBattleOpponentModel opponent)
        {
            // A null view means RemoveSearchView already ran on the error path, so the result is
            // dropped.
            if (mSearchView_mc == null)
            {
                return;
            }

            // With a 60 second timeout and 20 left on the count, 40 is stored.
            int matchingTime = mTimeOutSeconds - mSearchView_mc.Count;
            PvPSearchOpponentAPIHelper.MacthingTimeSeconds = matchingTime;

            PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
        }
    }
}
