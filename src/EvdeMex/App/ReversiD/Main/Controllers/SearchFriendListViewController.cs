/*
 * Loads the player's friends as opponents as soon as the screen appears. The scene is locked and
 * the helper's friend-list search runs. On success the scene is unlocked and the list is pushed
 * through the base class. No search view or countdown is added here.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SearchFriendListViewController : AbstractSearchViewController
    {
        public SearchFriendListViewController(DisplayObjectContainer container) : base(container)
        {
            Content = global::Content.PVP_SEARCH_FRIEND_LIST;
            this.Title = "從戰友尋找";
            this.ReadyType = PvPReadyType.FL;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            Search();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        void Search()
        {
            MainScene.Instance.Lock(true);
            mSearchHelper.SearchFriendList(
                UserManager.Instance.Session,
                opponents =>
                {
                    MainScene.Instance.Unlock();

                    PushOpponentListIfRequired(ReadyType, opponents);
                },
                apiError =>
                {
                    // Errors go straight to the base OnSearchAPIError. Only the success path calls
                    // Unlock here.
                    OnSearchAPIError(apiError);
                }
            );
        }
    }
}
