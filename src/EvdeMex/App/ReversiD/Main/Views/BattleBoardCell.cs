/*
 * A selectable grid cell that shows a small board preview with a check mark on top and reports
 * taps back to its owner. The callback constructor builds the asset first and then wraps it in a
 * shift-down button. Update rebuilds the preview for a board id and sets the check mark. Destroy
 * releases the button, callback and preview before the base. The parameterless constructor creates
 * no children or button.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BattleBoardCell : AppDisplayObjectContainer, IGridCell {
        /// <summary>
        /// Returned through CellSize for every cell, so the grid lays all cells out with this one
        /// fixed size.
        /// </summary>
        static readonly Vector2 CELL_SIZE = new Vector2(322.0f, 350.0f);
        UIShiftDownButton mButton;
        Action<BattleBoardCell> mSelectCallback;
        Boolean mIsChecked;
        pumpkin.display.MovieClip mCheckMark_mc;
        BattleBoardView mBoardView_mc;
        pumpkin.display.MovieClip mBase_mc;

        public int Index { get; set; }
        public Vector2 CellSize { get { return CELL_SIZE; } }

        public BattleBoardCell() {}

        /// <summary>
        /// InitButton wraps mAsset_mc, so AddChildren has to run first to put the asset and its
        /// clips in place.
        /// </summary>
        public BattleBoardCell(Action<BattleBoardCell> selectCallback) {
            this.mSelectCallback = selectCallback;
            AddChildren();
            InitButton();
        }

        public override void Destroy() {
            if(mButton != null) {
                mButton.Destroy();
                mButton = null;
            }
            mSelectCallback = null;
            RemoveBoardView();
            base.Destroy();
        }

        /// <summary>
        /// Each call replaces the previous preview, so calling it again for another board never
        /// stacks two boards in one cell.
        /// </summary>
        public void Update(String boardId, Boolean isChecked) {
            AddBoardView(boardId);
            UpdateChecked(isChecked);
        }

        public void UpdateChecked(Boolean isChecked) {
            // The flag is stored even when there is no check mark clip, as with the parameterless
            // constructor.
            mIsChecked = isChecked;
            if (mCheckMark_mc != null) {
                mCheckMark_mc.visible = mIsChecked;
            }
        }

        void InitButton() {
            // With no callback the cell stays non-interactive, and the second check keeps a
            // repeated call from making a second button.
            if(mSelectCallback == null || mButton != null) {
                return;
            }
            mButton = new UIShiftDownButton(mAsset_mc, (button) => {
                mSelectCallback(this);
            });
        }

        void AddChildren() {
            AddAsset(null);
            mBase_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CUSTOM_BATTLE_DETAIL, "BattleBoardCell");
            mCheckMark_mc = mBase_mc.AsMovieClip("check_mc");
            // The overlay takes no mouse input, so it does not intercept taps meant for the cell.
            mCheckMark_mc.mouseEnabled = false;
            mCheckMark_mc.visible = false;

            mAsset_mc.addChild(mBase_mc);
            // Adding the check mark after mBase_mc keeps it drawn above the base and above any
            // preview later added inside mBase_mc.
            mAsset_mc.addChild(mCheckMark_mc);
        }

        void AddBoardView(String boardId) {
            RemoveBoardView();
            // Icon size 47 against the default of 53 makes BattleBoardView scale itself to about
            // 0.887, with offsets 16 and 10.
            mBoardView_mc = new BattleBoardView(new pumpkin.display.MovieClip(), boardId, 47, 16, 10);
            mBase_mc.addChild(mBoardView_mc);
        }

        void RemoveBoardView() {
            if(mBoardView_mc != null) {
                // The reference is cleared afterwards, so a later AddBoardView or Destroy skips
                // this block.
                mBoardView_mc.Destroy();
                mBase_mc.removeChild(mBoardView_mc);
                mBoardView_mc = null;
            }
        }
    }
}
