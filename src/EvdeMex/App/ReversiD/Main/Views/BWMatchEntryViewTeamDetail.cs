/*
 * Builds the detail panel for one team in a match entry screen, filling slots of an existing asset
 * clip. The constructor stores its inputs and calls AddChildren, which sets the background frame
 * from the team and then adds, in order, the deck-master label, the max-cost label, one label per
 * friend and the friend button. Each label hides the placeholder clip it replaces and copies that
 * clip's position. Destroy undoes each addition through the Remove methods before calling the base
 * Destroy.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
    using System;
    using System.Collections.Generic;
    using EvdeMex.App.ReversiD.Views;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Main.Models;

    public class BWMatchEntryViewTeamDetail : AppDisplayObjectContainer {

        /// <summary>
        /// Team value that chooses the background frame and is passed to every child label.
        /// </summary>
        private BWMatchTeam mTeam;
        private int mMaxCost;
        private DeckMaster mDeckMaster;
        private FriendListModel mFriendList;
        private List<BWMatchFriendLabel> mFriendLabelList = new List<BWMatchFriendLabel>();
        /// <summary>
        /// Shown on the button caption; it is stored separately and is not derived from
        /// mFriendList.Count.
        /// </summary>
        private int mFriendCount;
        private Action mFriendCallback;

        private EvdeMex.App.ReversiD.UIControls.UIShiftDownButton mFriend_btn;
        private BWMatchMaxCostLabel mMaxCostLabel_mc;
        private BWMatchDeckMasterLabel mDeckMasterLabel_mc;
        
        public BWMatchEntryViewTeamDetail(pumpkin.display.MovieClip asset_mc, BWMatchTeam team, int maxCost, DeckMaster deckMaster, FriendListModel friendList, int friendCount, Action friendCallback) : base(asset_mc) {
            this.mTeam = team;
            this.mMaxCost = maxCost;
            this.mDeckMaster = deckMaster;
            this.mFriendList = friendList;
            this.mFriendCount = friendCount;
            this.mFriendCallback = friendCallback;

            AddChildren();
        }

        public override void Destroy() {
            RemoveDeckMasterLabel();
            RemoveMaxCostLabel();
            RemoveFriendLabelList();
            RemoveFriendButton();

            base.Destroy();
        }

        private void AddChildren() {
            // background.
            AsMovieClip(mAsset_mc, "bg").gotoAndStop((int)mTeam);

            // Order matters: AddMaxCostLabel checks mDeckMasterLabel_mc to choose its slot, so the
            // deck-master label must be created first.
            AddDeckMasterLabel();
            AddMaxCostLabel();
            AddFriendLabelList();
            AddFriendButton();
        }

        private void AddDeckMasterLabel() {
            // With no deck master, no label is made and deck_placeholder_1 stays visible unless
            // the max-cost label claims it.
            if (mDeckMaster == DeckMaster.Empty) { return; }
            
            this.mDeckMasterLabel_mc = new BWMatchDeckMasterLabel(mDeckMaster, mTeam);
            mAsset_mc.addChild(mDeckMasterLabel_mc);

            // Replace placeholder.
            var placeholder_mc = AsMovieClip(mAsset_mc, "deck_placeholder_1");
            placeholder_mc.visible = false;
            mDeckMasterLabel_mc.x = placeholder_mc.x;
            mDeckMasterLabel_mc.y = placeholder_mc.y;
        }

        private void AddMaxCostLabel() {
            if (mMaxCost <= 0) { return; }
            
            this.mMaxCostLabel_mc = new BWMatchMaxCostLabel(mMaxCost, mTeam);
            mAsset_mc.addChild(mMaxCostLabel_mc);

            // Replace placeholder.
            var placeholder_mc = AsMovieClip(mAsset_mc, mDeckMasterLabel_mc == null ? "deck_placeholder_1" : "deck_placeholder_2");
            placeholder_mc.visible = false;
            mMaxCostLabel_mc.x = placeholder_mc.x;
            mMaxCostLabel_mc.y = placeholder_mc.y;
        }

        private void AddFriendLabelList() {
            // A null list adds no friend labels, and every friend_placeholder clip stays visible.
            if (mFriendList == null) { return; }

            for (int i = 0, count = mFriendList.Count; i < count; i++) {
                var index = (i + 1);

                // Replace placeholder.
                var placeholder_mc = AsMovieClip(mAsset_mc, "friend_placeholder_" + index);
                placeholder_mc.visible = false;

                var friend = mFriendList[i];

                var friendLabel_mc = new BWMatchFriendLabel(friend, mTeam);
                friendLabel_mc.x = placeholder_mc.x;
                friendLabel_mc.y = placeholder_mc.y;

                mAsset_mc.addChild(friendLabel_mc);

                // Add to list.
                this.mFriendLabelList.Add(friendLabel_mc);
            }
        }

        private void AddFriendButton() {
            var friendBtn_mc = AsMovieClip(mAsset_mc, "friend_btn");

            var format = ReversiD.Common.Views.ReversidText.CreateFormat(ReversiD.Common.Views.ReversidText.FONT_GOTHIC, ReversiD.Common.Views.ColorUtils.HexToColor(0xCCCCCC), 28, pumpkin.text.TextFieldAlign.CENTER, false, 1.2f);
            var text_txt = ReversiD.Common.Views.ReversidText.CreateField(format);
            // The caption is built from mFriendCount, not from the number of labels shown.
            text_txt.text = string.Format("{0}位戰友參加中", mFriendCount);

            // The field is as wide as the button, so the centered format centers the text on it.
            text_txt.width = friendBtn_mc.width;
            text_txt.y = 87;

            friendBtn_mc.addChild(text_txt);
            mFriend_btn = new global::EvdeMex.App.ReversiD.UIControls.UIShiftDownButton(friendBtn_mc, (sender) => {
                // The callback is read when the button is clicked, so once RemoveFriendButton
                // clears mFriendCallback, the handler does nothing.
                if (mFriendCallback != null) { mFriendCallback(); }
            });
        }

        private void RemoveDeckMasterLabel() {
            // Each Remove method checks for null and clears its reference, so a second call does
            // nothing.
            if (this.mDeckMasterLabel_mc != null) {
                mDeckMasterLabel_mc.Destroy();
                mAsset_mc.removeChild(mDeckMasterLabel_mc);
                this.mDeckMasterLabel_mc = null;
            }
        }

        private void RemoveMaxCostLabel() {
            if (this.mMaxCostLabel_mc != null) {
                mMaxCostLabel_mc.Destroy();
                mAsset_mc.removeChild(mMaxCostLabel_mc);
                this.mMaxCostLabel_mc = null;
            }
        }

        private void RemoveFriendLabelList() {
            mFriendLabelList.ForEach((label_mc) => {
                label_mc.Destroy();
                mAsset_mc.removeChild(label_mc);
            });

            // Emptying the list stops a later call from destroying the same labels again.
            mFriendLabelList.Clear();
        }

        private void RemoveFriendButton() {
            if (mFriend_btn != null) {
                mFriend_btn.Destroy();
                mFriend_btn = null;
            }

            mFriendCallback = null;
        }

    }

}
