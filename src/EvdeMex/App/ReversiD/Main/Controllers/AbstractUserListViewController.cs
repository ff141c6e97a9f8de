/*
 * Shows users in a list for subclasses that supply the count and the user at each index.
 * AddListView rebuilds the list and reads the count once, and each cell is filled by calling
 * GetUserData with its index. Tapping a cell opens the detail view for a copy of that user's
 * leader card. OnAPIError stops the appear task, unlocks the scene and shows an error alert;
 * closing the alert pops this controller unless isPop is false.
 */
using System;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using pumpkin.display;

    using EvdeMex.App.ReversiD.Main.Views;

    public abstract class AbstractUserListViewController : AppViewController
    {
        protected ListView<UserPreviewCell> mListView_mc;

        protected abstract IUser GetUserData(int index);
        protected abstract int GetListCount();

        public AbstractUserListViewController(DisplayObjectContainer container) : base(container)
        {

        }

        protected virtual MovieClip GetEmptyLabel()
        {
            return LinkageSWF.CreateMovieClip(
                LinkageSWF.FRIEND,
                "EmptyFriend"
            );
        }

        protected virtual void UpdateCell(UserPreviewCell cell)
        {
            cell.Update(this.GetUserData(cell.Index), true);
        }

        // #region ListView

        protected void AddListView()
        {
            this.RemoveListView();

            mListView_mc = new ListView<UserPreviewCell>(
                this.GetEmptyLabel(),
                this.CreateCell,
                this.UpdateCell);
            mListView_mc.UpdateTableRect(
                LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR,
                0,
                30f,
                30f,
                0
            );
            // The count is read only here, so changed data needs another AddListView to show.
            mListView_mc.UpdateCellCount(this.GetListCount());
            mView_mc.addChild(mListView_mc);
        }

        private void RemoveListView()
        {
            if (mListView_mc != null)
            {
                mListView_mc.Destroy();
                mView_mc.removeChild(mListView_mc);
                mListView_mc = null;
            }
        }

        private UserPreviewCell CreateCell()
        {
            var cell = new UserPreviewCell(delegate (ITableCell sender)
            {
                // The tapped cell's index is resolved to a user again when the tap happens, not
                // stored when the cell was filled.
                var user = this.GetUserData(sender.Index);
                var card = user.LeaderCard.CopyAsMutableCardModel();
                this.PresentOthersCardDetail(card);
            });
            return cell;
        }

        // #region API

        protected void OnAPIError(APIError apiError, bool isPop = true)
        {
            // The pending appear task is stopped and the scene unlocked before the alert, so the
            // alert can be used.
            this.StopAppearTask();
            MainScene.Instance.Unlock();
            var layer = CameraHelper.AlertLayer;
            AlertsFactory.CreateAPIError(layer, apiError,
                                  delegate (IAlert alert, int index)
            {
                if (isPop)
                {
                    this.NavigationController.PopViewController();
                }
            }, "關閉");
        }
    }
}
