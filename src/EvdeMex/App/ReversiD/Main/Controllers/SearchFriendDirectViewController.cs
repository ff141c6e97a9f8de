/*
 * Lets the player search for a specific opponent by typing a user id. On appear it connects PvP
 * and shows an input view prefilled with the last id saved in UserPrefs. Nothing is searched until
 * the view submits an id. Search rejects the player's own id, saves the new id, locks the scene
 * and calls the helper's id search, whose success and error callbacks each unlock the scene again.
 * Unlike the matching screens, disappearing does not leave a matching ticket.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Prefs;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SearchFriendDirectViewController : AbstractSearchViewController
    {
        SearchFriendDirectView mSearchView_mc = null;

        /// <summary>
        /// Last searched id. It is read from UserPrefs on construction and written back on each
        /// accepted search, so the next visit prefills it.
        /// </summary>
        string mInputUserUqId = string.Empty;

        public SearchFriendDirectViewController(DisplayObjectContainer container) : base(container)
        {
            Content = global::Content.PVP_SEARCH_FRIEND_DIRECT;
            this.Title = "輸入玩家ID";
            mInputUserUqId = UserPrefs.InputPvPOpponentUserUqId;
            this.ReadyType = PvPReadyType.FD;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            ConnectPvP();

            AddSearchView();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void AddSearchView()
        {
            base.AddSearchView();

            // The three callbacks handle a submitted id, a cancel through the base CancelReady,
            // and copying the player's own id.
            mSearchView_mc = new SearchFriendDirectView(
                userUqId =>
                {
                    Search(userUqId);
                },
                () =>
                {
                    this.CancelReady();
                },
                () =>
                {
                    this.CopyPlayerId();
                }
            );

            mSearchView_mc.FriendId = mInputUserUqId;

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

        void Search(string userUqId)
        {
            if (userUqId == UserManager.Instance.User.UserUqId)
            {
                // 自分は検索不可
                AlertsFactory.CreateCantSearchOwnId(CameraHelper.AlertLayer);
                return;
            }

            // The id is saved before the request, so it stays remembered even if the search then
            // fails.
            mInputUserUqId = userUqId;
            UserPrefs.InputPvPOpponentUserUqId = mInputUserUqId;

            // The lock is released in both callbacks, and SuccessSearch unlocks as its first step.
            MainScene.Instance.Lock(true);

            mSearchHelper.SearchUserUqId(UserManager.Instance.Session,
                                         userUqId,
                                         opponent =>
                                         {
                                             SuccessSearch(opponent);
                                         },
                                         apiError =>
                                         {
                                             MainScene.Instance.Unlock();
                                             AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
                                         }
                                        );
        }

        void SuccessSearch(PvPBattleOpponentModel opponent)
        {
            MainScene.Instance.Unlock();

            // Only a non-null opponent with RealTime set is converted into a list. Otherwise null
            // is passed, leaving the no-opponent case to the base PushOpponentListIfRequired.
            if (opponent != null && opponent.RealTime)
            {
                PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
            }
            else
            {
                PushOpponentListIfRequired(ReadyType, null);
            }
        }

        void CopyPlayerId()
        {
            // Copies the player's own id, not the typed one, and shows a confirmation alert whose
            // button handler does nothing.
            ClipboardPlugin.Copy(UserManager.Instance.User.UserUqId);
            AlertsFactory.CreateClipboardCopy(mContainer_mc.stage, (alert, index) =>
            {
            });
        }
    }
}
