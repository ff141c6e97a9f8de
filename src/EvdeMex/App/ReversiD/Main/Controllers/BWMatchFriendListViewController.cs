/*
 * Lists the friends who joined one team of a team match. The team passed in fixes the title, the
 * piece colour in each cell and the request parameters. On appearing it loads the friend SWF
 * bundle, then fetches the list with the current session. The list view is added only after the
 * fetch succeeds, and the count and cell accessors read that fetched list.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class BWMatchFriendListViewController : AbstractUserListViewController
    {
        private UserListModel<FriendModel> mFriendList;

        private string mBWMatchId;

        private BWMatchTeam mBWMatchTeam;

        public BWMatchFriendListViewController(DisplayObjectContainer container, string bwMatchId, BWMatchTeam bwMatchTeam)
            : base(container)
        {
            Content = Content.BWMATCH_FRIEND_LIST;
            mBWMatchId = bwMatchId;
            mBWMatchTeam = bwMatchTeam;
            // Picks the title for team W or team B. Any other team value gets an empty title.
            Title = (mBWMatchTeam == BWMatchTeam.W ? "白隊的參加戰友一覧" : (mBWMatchTeam == BWMatchTeam.B ? "黑隊的參加戰友一覧" : string.Empty));
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // The bundle load runs before RetrieveList, so friend clips exist by the time the list
            // view is added.
            RunAppearTask(LoadSwfBundles(LinkageSWF.FRIEND), Routine.Func(RetrieveList));
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.EVENT;
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.PURPLE;
        }

        protected override int GetListCount()
        {
            return mFriendList.Count;
        }

        protected override IUser GetUserData(int index)
        {
            return mFriendList[index];
        }

        protected override void UpdateCell(UserPreviewCell cell)
        {
            base.UpdateCell(cell);
            // Passes true for team W and false otherwise, so every cell's thumbnail piece shows
            // the team colour.
            cell.UpdateThumbnailPieceColor(mBWMatchTeam == BWMatchTeam.W);
        }

        private void RetrieveList()
        {
            // The scene is locked while the request runs. Only the success callback unlocks it,
            // stores the list and adds the list view. An error is passed to OnAPIError with isPop
            // set.
            MainScene.Instance.Lock(true);
            BWMatchFriendAPI apiObject = new BWMatchFriendAPI(UserManager.Instance.Session);
            apiObject.RegisterCallback(delegate (AppAPI sender, UserListModel<FriendModel> list)
            {
                MainScene.Instance.Unlock();
                mFriendList = list;
                AddListView();
            }, delegate (AppAPI sender, APIError apiError)
            {
                OnAPIError(apiError, isPop: true);
            });
            // The match id and team select whose friends are returned.
            apiObject.Send(mBWMatchId, mBWMatchTeam);
        }
    }
}
