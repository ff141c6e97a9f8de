/*
 * Shows team-match rankings under four tabs: top, white, black and friend. Each tab maps to a type
 * string sent to the ranking API. Appearing loads the ranking SWF bundle, fetches the default
 * tab's ranking, then builds the tab bar, status bar and list. Selecting a tab clears the cached
 * list, re-fetches it and refreshes the views. mRankingList is shared state: the network callback
 * fills it, and the fetch coroutine, the views and the cell callbacks all read it.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System.Collections;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class BWMatchRankingViewController : AbstractRankingWithTabViewController
    {
        private BWMatchInfoModel mBWMatchInfo;

        private BWMatchRankingListModel mRankingList;

        private ListView<RankingBWMatchCell> mRankingList_mc;

        private int mDefaultTabIndex;

        /// <summary>
        /// The list area starts just below the status bar, at its y plus its BaseHeight, so the
        /// status bar must exist before this is read.
        /// </summary>
        public UnityEngine.Rect RankingRect => LayoutUtils.CalculateContentRect(mStatusBar_mc.y + (float)mStatusBar_mc.BaseHeight, LayoutUtils.TAB_BAR_H);

        public BWMatchRankingViewController(DisplayObjectContainer container, BWMatchInfoModel bwmatchinfo, int defaultTabIndex)
            : base(container)
        {
            Content = Content.BWMATCH_FRIEND_RANKING;
            mBWMatchInfo = bwmatchinfo;
            mDefaultTabIndex = defaultTabIndex;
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
            // Dropping the list on disappear means the next Appear rebuilds it from a fresh fetch.
            RemoveRankingView();
        }

        protected override MovieClip CreateRankingTabBase()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.BWMATCH, "BWMatchRankingTab");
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
            // Clearing any existing list first lets this be called repeatedly, with each call
            // replacing the old list.
            RemoveRankingView();
            mStatusBar_mc.SetRanking(mRankingList.MyRanking);
            // The TextEmptyRanking clip is passed in along with the create and update callbacks
            // the list uses for its cells.
            mRankingList_mc = new ListView<RankingBWMatchCell>(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextEmptyRanking"), CreateRankingCell, UpdateRankingCell);
            mRankingList_mc.UpdateTableRect(RankingRect, 0f, 35f, 30f);
            mRankingList_mc.UpdateCellCount(mRankingList.ResultCount);
            mRankingList_mc.MaskEnabled = true;
            // Inserting at index 0 puts the list beneath the tab bar and status bar already in
            // mView_mc.
            mView_mc.addChildAt(mRankingList_mc, 0);
        }

        protected override void OnSelectTab(TabView tabView, int newIndex)
        {
            // Clearing the list is required, because RetrieveRanking returns at once when a list
            // is already cached.
            mRankingList = null;
            MainScene.Instance.Lock(true);
            RunAppearTask(new IEnumerator[2]
            {
                RetrieveRanking(mBWMatchInfo.BattleArea.Id, GetNameByIndex(newIndex)),
                Routine.Func(delegate
                {
                    MainScene.Instance.Unlock();
                    RefreshViews();
                })
            });
        }

        private void StartAppearTask()
        {
            mRankingList = null;
            MainScene.Instance.Lock(true);
            RunAppearTask(
                LoadSwfBundles(LinkageSWF.CLASSMATCH_RANKING),
                RetrieveRanking(mBWMatchInfo.BattleArea.Id, GetNameByIndex(mDefaultTabIndex)),
                Routine.Func(delegate
                {
                    MainScene.Instance.Unlock();
                    AddViews();
                    // Selecting the default tab only after AddViews means the tab bar already
                    // exists.
                    mTab_mc.Update(mDefaultTabIndex);
                })
            );
        }

        private IEnumerator RetrieveRanking(string bwmatchid, string type)
        { 
            // A cached list skips the request entirely. Callers reset mRankingList to null to
            // force a fetch.
            if (mRankingList != null)
            {
                yield break;
            }
            BWMatchRankingAPI apiObject = new BWMatchRankingAPI(UserManager.Instance.Session);
            apiObject.RegisterCallback(delegate (AppAPI sender, BWMatchRankingListModel rankingList)
            {
                mRankingList = rankingList;
            }, delegate (AppAPI sender, APIError apiError)
            {
                OnAPIError(apiError);
            });
            apiObject.Send(bwmatchid, type);
            // Yields one frame at a time until the success callback assigns the list. The error
            // callback does not assign it.
            while (mRankingList == null)
            {
                yield return null;
            }
        }

        private void AddViews()
        {
            // The tab bar and status bar come before the ranking view, because RankingRect reads
            // the status bar's position.
            AddTabView(4);
            AddStatusBar();
            AddRankingView();
        }

        private RankingBWMatchCell CreateRankingCell()
        {
            RankingBWMatchCell rankingBWMatchCell = new RankingBWMatchCell(delegate (ITableCell sender)
            {
                // The tapped cell's Index selects the ranked user, whose leader card is opened as
                // another player's card detail.
                MutableCardModel mutableCardModel = mRankingList[sender.Index].User.LeaderCard.CopyAsMutableCardModel();
                PresentOthersCardDetail(mutableCardModel, null);
            });
            return rankingBWMatchCell;
        }

        private void UpdateRankingCell(RankingBWMatchCell cell)
        {
            BWMatchRankingModel bWMatchRankingModel = mRankingList[cell.Index];
            // A row is marked as the player's own when its user id equals the signed-in user's id.
            bool isMe = bWMatchRankingModel.User.UserId == UserManager.Instance.User.UserId;
            cell.Update(isMe, bWMatchRankingModel);
        }

        private string GetNameByIndex(int tabindex)
        {
            // Maps tabs 0 to 3 to the type strings top, w, b and friend. For example, tab 2 sends
            // "b", and any index outside 0 to 3 falls back to "top".
            string result = "top";
            switch (tabindex)
            {
                case 0:
                    result = "top";
                    break;
                case 1:
                    result = "w";
                    break;
                case 2:
                    result = "b";
                    break;
                case 3:
                    result = "friend";
                    break;
            }
            return result;
        }
    }
}
