/*
 * Shows a pending friend request as a user cell with yes and no buttons. Both buttons report
 * through one callback, passing true for yes and false for no. The asset and the buttons come from
 * the UserCell hooks CreateAsset and AddButton, which this class overrides. The base's select
 * callback is passed as null, and the yes/no callback is used in its place.
 */
using System;

using UnityEngine;

using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class FriendRequestCell : UserCell
    {
        /// <summary>
        /// Assigned after the base constructor has run; the button handlers read it only when
        /// pressed.
        /// </summary>
        private Action<ITableCell, bool> mSelectCallback;

        private UIShiftDownButton mYesButton;
        private UIShiftDownButton mNoButton;

        public FriendRequestCell() : this(null, null, null) { }

        public FriendRequestCell(
            Action<ITableCell> leaderCareSelectCallback,
            Action<ITableCell, bool> selectCallback,
            Action<ITableCell, ImmutableCardModel> helperCardCallback
        ) : base(leaderCareSelectCallback, null, helperCardCallback)
        {
            mSelectCallback = selectCallback;
        }
        
        /// <summary>
        /// Reads only the yes button's state, but sets both buttons together.
        /// </summary>
        public override bool Enabled
        {
            get { return mYesButton.Enabled; }
            set
            {
                mYesButton.Enabled = value;
                mNoButton.Enabled = value;
            }
        }

        public override void Update(IUser user, bool isLastHighestClass = true)
        {
            base.Update(user, isLastHighestClass);
        }

        protected override MovieClip CreateAsset()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "FriendRequestCell");
        }

        protected override void AddButton()
        {
            var mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "yes_btn");
            // The handler reads mSelectCallback at press time, so it sees the stored value even if
            // AddButton runs during the base constructor, before the field is assigned.
            mYesButton = new UIShiftDownButton(mc, (sender) =>
            {
                mSelectCallback(this, true);
            });

            mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "no_btn");
            mNoButton= new UIShiftDownButton(mc, (sender) =>
            {
                mSelectCallback(this, false);
            });
        }
    }
}
