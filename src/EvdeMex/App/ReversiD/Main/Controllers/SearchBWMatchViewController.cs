/*
 * Searches for a BW match opponent with a countdown and hints shown, and hands any found opponent
 * to the shared opponent-list flow. The search starts on Appear and uses the colosseum matching
 * timeout. On Disappear, the matching ticket is released.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class SearchBWMatchViewController : AbstractSearchViewController
	{
		private SearchMatchingView mSearchView_mc;

		public SearchBWMatchViewController(DisplayObjectContainer container)
			: base(container)
		{
            Content = Content.PVP_READY_BWMATCH;

            Title = "對戰對手查詢";

			ReadyType = PvPReadyType.BW;

			mTimeOutSeconds = StaticData.Instance.ColosseumMatchingTimeoutSeconds;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            Search();
        }

        public override void Disappear(bool animated)
		{
			LeaveMatchingTicket();

			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// オーバーライド
		/// </summary>
		///

		protected override void AddSearchView()
		{
			base.AddSearchView();

			mSearchView_mc = new SearchMatchingView(
				() =>
				{
					TimeoutSearch();
				},
				() =>
				{
					CancelSearch();
				}
			);

            mView_mc.addChild(mSearchView_mc);
		}

		protected override void RemoveSearchView()
		{
			if (mSearchView_mc == null)
			{
				return;
			}

			mSearchView_mc.Destroy();
			mView_mc.removeChild(mSearchView_mc);
			mSearchView_mc = null;
		}

		/// <summary>
		/// Cancelling only pops this screen instead of closing the whole ready flow.
		/// </summary>
		protected override void CancelSearch()
		{
			NavigationController.PopViewController();
		}

		/// <summary>
		/// プライベートメソッド
		/// </summary>
		///

		private void Search()
		{
			// The view is created before connecting and starting the request, because the
			// countdown and the success handler both read it.
			AddSearchView();

			ConnectPvP();

			mSearchView_mc.StartHint(HintType.PVP, 604);
			mSearchView_mc.StartCountDown(mTimeOutSeconds);

			// Uses the selected deck's number, so a deck must have been chosen before this screen
			// appears. An API error removes the search view before it is reported.
			mSearchHelper.SearchBWMatch(
				UserManager.Instance.Session,
				TargetBattleArea.Id,
				null,
				Controller.SelectedDeck.No,
				500,
				(opponent) =>
				{
					SuccessSearch(opponent);
				},
				(apiError) =>
				{
					RemoveSearchView();

					OnSearchAPIError(apiError);
				}
			);
		}

		private void SuccessSearch(PvPBattleOpponentModel opponent)
        {
			// A result that arrives after the search view was removed, for example after a timeout
			// or an error, is ignored.
			if (mSearchView_mc == null)
			{
				return;
			}

			// Elapsed time is the timeout minus the countdown's remaining value; for example, a
			// 60-second timeout with 45 remaining gives 15 seconds.
			var matchingTimeSeconds = mTimeOutSeconds - mSearchView_mc.Count;

			PvPSearchOpponentAPIHelper.MacthingTimeSeconds = matchingTimeSeconds;

			PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
		}
	}
}
