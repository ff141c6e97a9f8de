/*
 * Confirmation dialog for a friend's shared deck setup: it shows the friend in a disabled user
 * cell and places apply and cancel buttons under it, centered outside the tab and nav bar. Taps on
 * the cell's leader or helper card go to their optional callbacks. Apply and cancel call the
 * select callback with true or false. Children are built before Layout so the centering measures
 * the full asset.
 */
using System;

using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// 共同編成設定確認画面
    /// </summary>
    public class FriendConfirmView : AppDisplayObjectContainer
    {
        private Action mLeaderCardCallback;
        private Action<bool> mSelectCallback;
        private Action<ImmutableCardModel> mHelperCardCallback;

        private UIShiftDownButton mApplyButton;
        private UIShiftDownButton mCancelButton;

        private IFriend mFriend;
        private UserCell mCell_mc;

        public FriendConfirmView(IFriend friend, Action leaderCardCallback, Action<bool> selectCallback, Action<ImmutableCardModel> helperCallback)
        {
            mFriend = friend;
            mLeaderCardCallback = leaderCardCallback;
            mSelectCallback = selectCallback;
            mHelperCardCallback = helperCallback;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            mApplyButton.Destroy();
            mCancelButton.Destroy();

            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
            LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "FriendConfirmView"));

            mCell_mc = new UserCell(sender =>
            {
                if (mLeaderCardCallback != null)
                {
                    mLeaderCardCallback();
                }
            }, null, (sender, card) =>
            {
                if (mHelperCardCallback != null)
                {
                    mHelperCardCallback(card);
                }
            });
            // The cell is disabled as a whole yet still gets the card callbacks, which are
            // null-checked because they are optional.
            mCell_mc.Enabled = false;
            // Filled before InitButtons runs, because the button row is placed from the cell's
            // height.
            mCell_mc.Update(mFriend, true);
            mAsset_mc.addChild(mCell_mc);

            InitButtons();
        }

        private void InitButtons()
        {
            var cancelButtonMC = AsMovieClip(mAsset_mc, "cancel_btn");
            var applyButtonMC = AsMovieClip(mAsset_mc, "apply_btn");

            // Both buttons share one row 30 below the cell: a 400-high cell puts them at y 430.
            cancelButtonMC.y = applyButtonMC.y = mCell_mc.height + 30;

            mCancelButton = new UIShiftDownButton(cancelButtonMC, sender =>
            {
                // mSelectCallback is called without a null check, so it must be supplied.
                mSelectCallback(false);
            });

            mApplyButton = new UIShiftDownButton(applyButtonMC, sender =>
            {
                mSelectCallback(true);
            });
        }
    }
}
