/*
 * Lists the friends linked to one tower floor on top of the shared user list screen. Appearing
 * loads the friend SWF bundle and then requests the list for the given tower season and stage id.
 * The list view is built only after the response has been stored, because the count and row
 * lookups read that stored list. API errors go to OnAPIError.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class TowerFriendListViewController : AbstractUserListViewController
    {
        private UserListModel<FriendModel> mFriendList;
        private string                     mTowerSeason;
        private string                     mStageId;

        public TowerFriendListViewController(DisplayObjectContainer container, string towerSeason, string stageId) : base(container)
        {
            this.Content = Content.TOWER_FRIEND_LIST;

            mTowerSeason = towerSeason;
            mStageId     = stageId;
            Title        = "於此階層的戰友一覽";
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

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

        /* AbstractUserListViewController */

        protected override int GetListCount()
        {
            // Reads the stored response, so this relies on the list view being added only after
            // RetrieveList succeeds.
            return mFriendList.Count;
        }

        protected override IUser GetUserData(int index)
        {
            return mFriendList[index];
        }

        /* API Helper */

        private void RetrieveList()
        {
            MainScene.Instance.Lock(true);

            var api = new TowerFriendAPI(UserManager.Instance.Session);
            api.RegisterCallback((AppAPI sender, UserListModel<FriendModel> list) =>
            {
                // Success unlocks the scene, stores the list and then builds the list view, in
                // that order.
                MainScene.Instance.Unlock();

                mFriendList = list;
                AddListView();
            },
                (AppAPI sender, APIError apiError) =>
            {
                // Errors are passed to OnAPIError with true, and no list view is built.
                OnAPIError(apiError, true);
            });

            api.Send(mTowerSeason, mStageId);
        }
    }
}
