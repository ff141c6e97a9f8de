/*
 * Shows a stamp box for swapping the stamp in one slot: the grid lists only obtained stamps, and a
 * bottom panel shows the slot's current stamp beside the newly picked one. Tapping a grid
 * thumbnail picks it, tapping the picked one again clears the pick, and a stamp that already sits
 * in another slot first needs a confirmation alert. The OK button calls ChangeSolo, which writes
 * the move into mOrderedIndexes and saves it. AddChangeView and RemoveChangeView wrap the base
 * view setup and teardown, and the panel's height feeds GetMarginBottom.
 */
using System;
using System.Linq;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;



namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class StampChangeSoloViewController : StampBoxViewController
    {
        /* Data */
        private int[] mCurrentIndex;
        private StampModel mCurrentStamp;
        /// <summary>
        /// Null means nothing is picked; it starts out equal to mCurrentStamp.
        /// </summary>
        private StampModel mSelectedStamp;

        /* Views */
        private MovieClip mChangeView_mc;
        private UIShiftDownButton mOK_btn;
        private StampThumbnail mCurrentStampThumbnail;
        private StampThumbnail mSelectedStampThumbnail;

        public StampChangeSoloViewController(int[] currentIndex, StampModel currentStamp, DisplayObjectContainer container, StampSetModel stampSet) : base(container, stampSet)
        {
            this.mCurrentIndex = currentIndex;
            // The pick starts out equal to the current stamp, so ChangeSolo writes no entry unless
            // the user changes the pick.
            this.mCurrentStamp = mSelectedStamp = currentStamp;

            Content = global::Content.STAMP_CHANGE_SOLO;
            Title = "貼圖變更";

        } // *func: StampChangeSoloViewController *//

        protected override void UpdateStampList()
        {
            // The base builds the full list first, then it is narrowed to obtained stamps, so
            // thumb.Index in OnSelectStamp and UpdateStampThumbnail indexes this filtered list.
            base.UpdateStampList();

            // リストが選択できる（入手済み）貼圖のみに
            mStampList = mStampList.Where(stamp => stamp.IsGet).ToList();

        }// UpdateStampList //

        protected override void AddViews()
        {

            // The panel is added before the base views, so if base.AddViews asks GetMarginBottom
            // for the margin, the panel's height is already there.
            AddChangeView();

            base.AddViews();

        }// *func: AddViews *//

        protected override void RemoveViews()
        {

            base.RemoveViews();

            // Teardown runs in the reverse order of AddViews.
            RemoveChangeView();

        }// *func: RemoveViews *//

        protected override float GetMarginBottom()
        {

            // Before AddChangeView or after RemoveChangeView, the base margin is used.
            if (mChangeView_mc == null) return base.GetMarginBottom();

            // For example, a panel 250 tall gives a margin of 240, so the grid may run 10 units
            // under the panel's top.
            return mChangeView_mc.height - 10;


        }// GetMarginBottom //

        protected override void OnSelectStamp(StampBoxThumbnail thumb)
        {

            StampModel stamp = mStampList[thumb.Index];

            // 選択されている貼圖が再選択されたら、選択を解除する。
            if (stamp == mSelectedStamp)
            {
                UpdateSelectedStamp(null);
                return;
            }


            // The alert is shown only for a stamp that already has a slot (SetIndex set) and is
            // not the one being replaced; a stamp with no slot, or the current stamp itself, is
            // picked at once.
            bool alert = stamp != null && stamp.SetIndex != null && stamp != mCurrentStamp;

            if (alert)
            {

                AlertSelectedStamp(stamp);

            }

            else
            {

                UpdateSelectedStamp(stamp);
            }
        } // OnSelectStamp //

        protected override void UpdateStampThumbnail(StampBoxThumbnail thumb)
        {
            base.UpdateStampThumbnail(thumb);

            StampModel stamp = mStampList[thumb.Index];
            // Each refresh sets or clears the check mark, so only the picked stamp stays checked.
            thumb.UpdateStampChecked(stamp == mSelectedStamp);

        }// UpdateStampThumbnails //


        private void AddChangeView()
        {

            this.mChangeView_mc = (MovieClip)LinkageSWF.CreateMovieClip(LinkageSWF.STAMP_BOX, "StampChangeSoloView");

            mView_mc.addChild(mChangeView_mc);

            mChangeView_mc.scaleY = mChangeView_mc.scaleX = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;

            // Places the panel's bottom edge on top of the tab bar.
            mChangeView_mc.y = LayoutUtils.STAGE_H - LayoutUtils.TAB_BAR_H - mChangeView_mc.height;

            // Button:
            MovieClip okBtnView_mc = mChangeView_mc.getChildByName("ok_btn") as MovieClip;

            this.mOK_btn = new UIShiftDownButton(okBtnView_mc, (btn) =>
            {

                ChangeSolo();

            });

            /* Views */

            if (this.mCurrentStamp != null)
            {

                // The left thumbnail exists only when the slot holds a stamp, so an empty slot
                // shows nothing there.
                mCurrentStampThumbnail = AddStampThumbnail(mChangeView_mc, "stamp_0_layout");
                mCurrentStampThumbnail.UpdateStamp(mCurrentStamp);

            }

            mSelectedStampThumbnail = AddStampThumbnail(mChangeView_mc, "stamp_1_layout");

            // At first the right thumbnail shows the current stamp, because the pick starts equal
            // to it.
            UpdateSelectedThumbnail();
        }// *func: AddChangeView *//

        private void RemoveChangeView()
        {

            if (mOK_btn != null)
            {
                mOK_btn.Destroy();
                mOK_btn = null;
            }


            if (mChangeView_mc != null)
            {
                mView_mc.removeChild(mChangeView_mc);
                mChangeView_mc = null;
            }

        } // RemoveChangeView //

        /// <summary>
        /// Copies the position of the named placeholder and uses its scaleX for both axes, so the
        /// thumbnail takes the placeholder's place.
        /// </summary>
        private static StampThumbnail AddStampThumbnail(MovieClip container, string layoutName)
        {
            StampThumbnail thumb = new StampThumbnail(null);
            container.addChild(thumb);

            DisplayObject layout_mc = container.getChildByName(layoutName);

            thumb.x = layout_mc.x;
            thumb.y = layout_mc.y;

            thumb.scaleY = thumb.scaleX = layout_mc.scaleX;

            thumb.ShowTabNum = true;
            return thumb;

        }// AddStampThumbnail //
        private void UpdateSelectedThumbnail()
        {
            // The right thumbnail is hidden when nothing is picked.
            mSelectedStampThumbnail.visible = mSelectedStamp != null;

            if (mSelectedStampThumbnail.visible)
            {
                mSelectedStampThumbnail.UpdateStamp(mSelectedStamp);
            }

        } // UpdateSelectedThumbnail //
        private void UpdateSelectedStamp(StampModel newStamp)
        {


            mSelectedStamp = newStamp;

            // The box refreshes first so the grid's check marks follow the new pick, then the
            // panel thumbnail updates.
            UpdateStampBoxView();

            UpdateSelectedThumbnail();

        }// UpdateSelectedStamp //
        private void AlertSelectedStamp(StampModel newSelectedStamp)
        {

            // For example, a stamp at SetIndex {2, …} picked for a slot at {0, …} gives page 3
            // against page 1, so the other-page alert is shown.
            int nextPage = newSelectedStamp.SetIndex[0] + 1;
            int currentPage = this.mCurrentIndex[0] + 1;

            if (nextPage == currentPage)
            {
                AlertsFactory.CreateChangeStampSamePage(CameraHelper.AlertLayer, (sender, index) =>
                {
                    // Stampを入れ替える
                    if (sender.IsSelectPositive)
                    {
                        // The pick changes only on a positive answer; otherwise the previous pick
                        // stays.
                        UpdateSelectedStamp(newSelectedStamp);
                    }
                });
            }
            else
            {

                AlertsFactory.CreateChangeStampOtherPage(CameraHelper.AlertLayer, nextPage, currentPage, (sender, index) =>
                {
                    // Stampを入れ替える
                    if (sender.IsSelectPositive)
                    {
                        UpdateSelectedStamp(newSelectedStamp);
                    }
                });
            }


        } // AlertSelectedStamp //

        private void ChangeSolo()
        {
            // Cleared first, so only the entries set below are in the dictionary when
            // SaveOrderedStampIndexes runs.
            mOrderedIndexes.Clear();

            // 選択が変わっていたら、現在の貼圖を外し、
            // 選択した貼圖をその位置に置く。
            if (mCurrentStamp != mSelectedStamp)
            {

                if (mCurrentStamp != null)
                {
                    // The replaced stamp is mapped to null; if the pick was cleared, this is the
                    // only entry written.
                    mOrderedIndexes[mCurrentStamp] = null;
                }

                if (mSelectedStamp != null)
                {
                    // The picked stamp takes this slot's index, even if it was in another slot
                    // before.
                    mOrderedIndexes[mSelectedStamp] = mCurrentIndex;
                }

            }

            SaveOrderedStampIndexes();

        } // ChangeSolo //
    }
}
