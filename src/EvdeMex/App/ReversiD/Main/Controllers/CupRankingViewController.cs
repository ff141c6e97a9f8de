/*
 * Shows the ranking list of one cup battle area, with tabs that switch between the "top" and
 * "friend" rankings fetched through CupRankingAPI. Appear starts a task that loads the
 * CLASSMATCH_RANKING bundle, fetches the top ranking and then builds the tabs and the list. A tab
 * change clears mRankingList, fetches again and refreshes the views. mRankingList also marks
 * whether data is loaded: RetrieveRanking skips the request when it is set and otherwise waits
 * until a callback fills it. During the RESULT term a note is added below the list.
 */
using UnityEngine;
using pumpkin.display;
using System.Collections;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class CupRankingViewController : AbstractRankingWithTabViewController
	{
	    private IBattleArea mBattleArea;
        /// <summary>
        /// Null means not loaded; a tab change or a new appear task sets it back to null to force a
        /// fresh request.
        /// </summary>
        private CupRankingListModel mRankingList;
        private ListView<RankingCupCell> mRankingList_mc;

		private BattleScheduleTerm mTerm;

		public CupRankingViewController(DisplayObjectContainer container, BattleScheduleTerm term, IBattleArea battleArea)
                : base(container)
        {
			mTerm = term;
            mBattleArea = battleArea;
		}

        public Rect RankingRect
        {
            get
            {
                // The rect runs from the bottom of the tab view to just above the tab bar, so it
                // can only be read once mTab_mc exists; AddViews adds the tabs before the ranking
                // list for this reason.
                return LayoutUtils.CalculateContentRect(mTab_mc.y + mTab_mc.BaseHeight, LayoutUtils.TAB_BAR_H);
            }
        }

		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			return NavigationBarStyle.PURPLE;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.EVENT;
		}

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
            RemoveRankingView();
        }

        protected override MovieClip CreateRankingTabBase()
        {
			return LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH_RANKING, "ranking_tab");
        }

        protected override void RemoveRankingView()
        {
            if (mRankingList_mc != null)
            {
                mRankingList_mc.Destroy();
                mView_mc.removeChild(mRankingList_mc);
                mRankingList_mc = null;
            }
        }

        protected override void AddRankingView()
        {
            RemoveRankingView();
            mRankingList_mc = new ListView<RankingCupCell>(
                LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextEmptyRanking"),
                CreateRankingCell, UpdateRankingCell);
            mRankingList_mc.UpdateTableRect(RankingRect, 0, 35, 30, 0);
			// Only the RESULT term gets the note under the list.
			if (mTerm == BattleScheduleTerm.RESULT)
			{
				MovieClip footerLabel_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextRankingNote");
				float space = footerLabel_mc.height * 0.5f;
				float topMargin = 30 * mResizedScale;
				// Example: a note 40 high at scale 1 gives space 20 and topMargin 30, so the
				// arguments are 35 and 50.
				mRankingList_mc.AddScrollViewChild(footerLabel_mc, (space + topMargin) - 15, space + topMargin);
			}
            // mRankingList is non-null here because the list is only built after RetrieveRanking
            // has finished waiting.
            mRankingList_mc.UpdateCellCount(mRankingList.Count);
            mRankingList_mc.MaskEnabled = true;
            // Index 0 places the list beneath the other children of mView_mc.
            mView_mc.addChildAt(mRankingList_mc, 0);
        }

        protected override void OnSelectTab(TabView tabView, int newIndex)
        {
            // Clearing forces RetrieveRanking to request again; without this its early return
            // would keep the previous tab's data.
            mRankingList = null;
            // The scene stays locked from here until the final step of the task has fetched the
            // data and refreshed the views.
            MainScene.Instance.Lock(true);
            // Tab 0 asks for "top"; any other index asks for "friend".
            RunAppearTask(
                RetrieveRanking(newIndex == 0 ? "top" : "friend"),
                Routine.Func(() =>
                              {
                                  MainScene.Instance.Unlock();
                                  RefreshViews();
                              })
            );
        }

        private void StartAppearTask()
        {
            mRankingList = null;
            MainScene.Instance.Lock(true);
            RunAppearTask(
				LoadSwfBundles(LinkageSWF.CLASSMATCH_RANKING),
                RetrieveRanking("top"),
                Routine.Func(() => 
                             {
                                 MainScene.Instance.Unlock();
                                 AddViews();
                             })
            );
        }

        private IEnumerator RetrieveRanking(string type)
        {
            // Data that is already loaded is reused without a request.
            if (mRankingList != null)
            {
                yield break;
            }

            CupRankingAPI api = new CupRankingAPI(UserManager.Instance.Session);
            api.RegisterCallback(delegate(AppAPI sender, CupRankingListModel rankingList)
            {
                mRankingList = rankingList;
            }, delegate(AppAPI sender, APIError apiError)
            {
                // On error mRankingList stays null, so the wait below only ends on a successful
                // response.
                OnAPIError(apiError);
            });
            api.Send(mBattleArea.Id, type);

            while (mRankingList == null)
            {
                yield return null;
            }
        }

        private void AddViews()
        {
            AddTabView(2);
            AddRankingView();
        }

        private RankingCupCell CreateRankingCell()
        {
            RankingCupCell cell = new RankingCupCell((sender) =>
            {
				// Tapping a row shows that user's leader card, passed as a mutable copy.
				var cardModel = mRankingList[sender.Index].User.LeaderCard.CopyAsMutableCardModel();
				PresentOthersCardDetail(cardModel, null);
            });
            return cell;
        }

        private void UpdateRankingCell(RankingCupCell cell)
        {
            ICupRanking rankingItem = mRankingList[cell.Index];
            // The current user's own row is recognised by matching UserId.
            bool myselfCell = rankingItem.User.UserId == UserManager.Instance.User.UserId;
            cell.Update(myselfCell, rankingItem);
        }
	}
}
