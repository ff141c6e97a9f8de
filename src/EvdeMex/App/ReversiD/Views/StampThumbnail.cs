/*
 * Implements a single stamp button, used inside StampSetView and as a grid cell with a fixed 310
 * by 210 size. The asset shows frame 1 when the slot is empty and frame 2 when it holds a stamp.
 * The stamp's artwork frame is chosen by its Id, a tab number can be shown, and a check mark is
 * overlaid when checked. Checked or disabled thumbnails are darkened, and the click sound depends
 * on the checked and enabled state. A UIShiftDownButton is wrapped around the asset only when a
 * select callback is given; the parameterless constructor builds nothing.
 */
using System;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Views;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Interfaces;
using UnityEngine.UI;

namespace EvdeMex.App.ReversiD.Views
{
    public class StampThumbnail : AppDisplayObjectContainer, IGridCell
    {
        private static readonly Vector2 CELL_SIZE = new Vector2(310, 210);

        protected MovieClip mStampThumb_mc;  // NOTE: please use "Thumbnail.mAsset_mc" to hide gray

        private MovieClip mThumb_mc;
        private UIShiftDownButton mButton;
        private Action<StampThumbnail> mSelectCallback;
        private MovieClip mCheckMark_mc;
        private MovieClip mTabNum_mc;
        private bool mIsChecked;
        private bool mEnabled = true;

        public StampThumbnail()
        {
        }

        public StampThumbnail(Action<StampThumbnail> selectCallback)
        {
            mSelectCallback = selectCallback;

            var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_STAMP_UI, "StampThumbnailButton");
            asset_mc.mouseChildrenEnabled = false;
            asset_mc.stopAll();
            AddAsset(asset_mc);
            AddChildren();
        }

        /// <summary>
        /// Uses a clip supplied by the caller, such as a btn_ clip from the StampSetView board.
        /// </summary>
        public StampThumbnail(MovieClip asset, Action<StampThumbnail> selectCallback) : base(asset)
        {
            mSelectCallback = selectCallback;
            AddChildren();
        }

        public override void Destroy()
        {
            if (mButton != null)
            {
                mButton.Destroy();
                mButton = null;
            }

            mSelectCallback = null;
            base.Destroy();
        }

        /// <summary>
        /// Slot position, set by the owner.
        /// </summary>
        public int Index { get; set; }

        public Vector2 CellSize
        {
            get { return CELL_SIZE; }
        }

        /// <summary>
        /// Must be set before UpdateStamp to take effect, because the tab number is only updated
        /// there.
        /// </summary>
        public bool ShowTabNum { get; set; }

        public bool IsLongTouch
        {
            // False when no button was created.
            get { return mButton != null && mButton.IsLongTouch; }
        }

        public void UpdateStamp(IStamp stamp)
        {
            var asset_mc = mAsset_mc as MovieClip;

            var isEmpty = stamp == null;
            // Frame 1 is the empty look and frame 2 the filled look.
            asset_mc.gotoAndStop(isEmpty ? 1 : 2);
            asset_mc.stopAll();
            if (!isEmpty)
            {
                // The child clips are looked up the first time a stamp is shown, while on frame 2,
                // and are then cached.
                if (mStampThumb_mc == null)
                {
                    mStampThumb_mc = asset_mc.AsMovieClip("stampthumb_mc");
                    mThumb_mc = mStampThumb_mc.AsMovieClip("thumb_mc");
                    mTabNum_mc = mStampThumb_mc.AsMovieClip("tabnum_mc");
                }

                // The stamp Id is used directly as the artwork frame number.
                mThumb_mc.gotoAndStop(stamp.Id); // goto_stop
                UpdateTabNum(stamp.SetIndex);
            }

            if (mButton != null)
            {
                // Long touch is allowed only on filled slots.
                mButton.EnabledLongTouch = !isEmpty;
            }
        }

        public virtual void UpdateStampChecked(bool isChecked)
        {
            mIsChecked = isChecked;
            var asset_mc = mAsset_mc as MovieClip;

            if (mIsChecked)
            {
                if (mCheckMark_mc == null)
                {
                    // Created once and reused; placed at 269, 17 inside the 310-wide cell.
                    mCheckMark_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceChecked");
                    mCheckMark_mc.x = 269;
                    mCheckMark_mc.y = 17;
                }
                // Added on every checked update; when unchecked it is removed again.
                asset_mc.addChild(mCheckMark_mc);
            }
            else
            {
                if (mCheckMark_mc != null)
                {
                    asset_mc.removeChild(mCheckMark_mc);
                }
            }

            UpdateButtonSE();
            UpdateColor();
        }

        public void UpdateEnabled(bool enabled)
        {
            mEnabled = enabled;
            UpdateButtonSE();
            UpdateColor();
        }

        protected void UpdateTabNum(int[] setIndex)
        {
            if (mTabNum_mc == null)
            {
                return;
            }

            // Hidden when the stamp has no set index or ShowTabNum is false.
            mTabNum_mc.visible = setIndex != null && ShowTabNum;

            if (mTabNum_mc.visible)
            {
                // Frames are numbered from 1, so tab 0 shows frame 1 and tab 2 shows frame 3.
                mTabNum_mc.gotoAndStop(setIndex[0] + 1);  // goto_stop
            }
        }

        private void AddChildren()
        {
            if (mSelectCallback == null)
            {
                return;
            }

            // Passes this thumbnail to the callback so the owner can read Index and IsLongTouch.
            mButton = new UIShiftDownButton(mAsset_mc, (button) =>
            {
                mSelectCallback(this);
            });
        }

        private void UpdateColor()
        {
            if (mStampThumb_mc == null)
            {
                return;
            }

            // Darkened when checked or disabled, otherwise shown in normal colour.
            mStampThumb_mc.colorTransform = mIsChecked || !mEnabled ?
                Thumbnail.DARKNESS_COLOR :
                Thumbnail.NORMAL_COLOR;
        }

        private void UpdateButtonSE()
        {
            if (mButton == null)
            {
                return;
            }

            // The first sound plays when checked or enabled; the second only when unchecked and
            // disabled.
            mButton.SeClickEnabled = mIsChecked || mEnabled ? "sfx_sys002" : "sfx_sys003";
        }
    }
}
