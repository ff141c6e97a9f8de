/*
 * Lets the user rearrange stamps in the set grid by tapping two slots in turn, which swaps them.
 * The first tap stores that slot and stamp and checks it; the second writes both new positions
 * into mOrderedIndexes and redraws the grid from them. OK saves the order and Cancel pops this
 * view without saving. The grid's tab is restored from, and written back to,
 * StampTopViewController.LAST_TAB_INDEX, and a stamp's detail view can be opened from the grid.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using pumpkin.display;
using System.Linq;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Utils;
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class StampOrderViewController : AbstractStampChangeViewController
    {


        /// <summary>
        /// Null means no first tap is waiting for its partner.
        /// </summary>
        private int[] mSelectedIndex;
        private StampModel mSelectedStamp;
        private StampSetView mStampSetView_mc;

        private MovieClip mButtons_mc;
        private UIShiftDownButton mCancel_btn;
        private UIShiftDownButton mChangeOK_btn;


        private Rect mContentRect;
        /// <summary>
        /// Scale that fits the 1024-wide layout into the content width; for example, a width of 768
        /// gives 0.75.
        /// </summary>
        private float mResizedScale;
        private float mViewStartY;
        public StampOrderViewController(DisplayObjectContainer container, StampSetModel stampset, float viewStartY) : base(container, stampset)
        {

            Content = global::Content.STAMP_ORDER;
            Title = "分類";

            mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
            mResizedScale = mContentRect.width / 1024f;

            this.mViewStartY = viewStartY;
        } // *func: StampOrderViewController *//

        public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // 分類Viewではナビゲーションバーの詳細はやはり必要ない
            NavigationController.NavigationBar.HiddenDetail = true;

            // The views must exist before the tab index and the first update below use
            // mStampSetView_mc.
            AddViews();

            // 初期タブの決定
            mStampSetView_mc.TabIndex = StampTopViewController.LAST_TAB_INDEX;

            // 初回のスタンプセットの更新
            OnStampSetUpdated();
        }
        public override void Disappear(bool animated)
        {

            // このViewの最後のタブ番号をキャッシュしておく
            StampTopViewController.LAST_TAB_INDEX = mStampSetView_mc.TabIndex;

            StopAppearTask();

            RemoveViews();

            // Closes any detail view opened from this grid when leaving.
            StampDetailViewController.Dissmiss();

            base.Disappear(animated);
        }

        private void AddViews()
        {
            AddStampSetView();
            AddButtons();
        }// AddViews //



        private void AddStampSetView()
        {
            mStampSetView_mc = new StampSetView(
                        OnStampSelected,
                        (int[] setIndex, IStamp stamp) =>
                        {
                            // The grid's second callback opens the detail view for that stamp.
                            StampDetailViewController.Create(stamp as StampModel);
                        });
            // Empty slots can be tapped as well; they arrive with a null stamp, which lets a stamp
            // be moved into a gap.
            mStampSetView_mc.EnableEmptyButton = true;

            mStampSetView_mc.scaleY = mStampSetView_mc.scaleX = mResizedScale;

            // #Point: コンテナに即時追加しないと正しいwidth,height取得できない
            mView_mc.addChild(mStampSetView_mc);

            // Centers the grid horizontally in the content rect, using the width read after the
            // grid was added.
            mStampSetView_mc.x = mContentRect.x + (mContentRect.width - mStampSetView_mc.width) * 0.5f;
            mStampSetView_mc.y = mViewStartY;
        } // AddStampSetView //

        // スタンプ選択
        private void OnStampSelected(int[] currentIndex, IStamp stamp)
        {

            StampModel nextStamp = stamp as StampModel;

            // 初回
            if (mSelectedIndex == null)
            {
                // First tap: only the slot is recorded and checked.
                this.mSelectedIndex = currentIndex;
                this.mSelectedStamp = nextStamp;
                this.mStampSetView_mc.UpdateChecked(new List<int[]> { mSelectedIndex });
            }

            // 2回目
            else
            {

                if (mSelectedStamp != null)
                {
                    // Second tap: for example, stamp A at {0,1} then B at {1,2} maps A to {1,2}
                    // and B to {0,1}; a null stamp on either side only moves the other.
                    mOrderedIndexes[mSelectedStamp] = currentIndex;
                }

                if (nextStamp != null)
                {
                    mOrderedIndexes[nextStamp] = mSelectedIndex;
                }

                OnStampSetUpdated();

                // Reset, so the next tap starts a new pair.
                this.mSelectedIndex = null;
                this.mSelectedStamp = null;
            }

        }// OnStampSelected //

        private void OnStampSetUpdated()
        {
            if (mStampSetView_mc == null) return;

            // Redraws the grid from the stamp list and both set counts, with the overrides rekeyed
            // as IStamp.
            mStampSetView_mc.Update(mStampSet.StampList.ConvertAll((stamp) => (IStamp)stamp), mStampSet.SetCount[0], mStampSet.SetCount[1], mOrderedIndexes.ToDictionary((item) => (IStamp)item.Key, item => item.Value));
        }// OnStampSetUpdated //




        private void AddButtons()
        {
            mButtons_mc = (MovieClip)LinkageSWF.CreateMovieClip(LinkageSWF.STAMP_BOX, "StampSwapButtons");

            MovieClip okBtnView_mc = mButtons_mc.getChildByName<MovieClip>("ok_btn");
            mChangeOK_btn = new UIShiftDownButton(okBtnView_mc, (btn) =>
            {
                // Saves the current overrides.
                SaveOrderedStampIndexes();

            });

            MovieClip cancelBtnView_mc = mButtons_mc.getChildByName<MovieClip>("cancel_btn");
            mCancel_btn = new UIShiftDownButton(cancelBtnView_mc, (btn) =>
            {
                // Cancel leaves without calling SaveOrderedStampIndexes.
                NavigationController.PopViewController();

            });

            mButtons_mc.scaleY = mButtons_mc.scaleX = mResizedScale;
            mView_mc.addChild(mButtons_mc);

            mButtons_mc.x = mStampSetView_mc.x;
            // The buttons sit directly below the grid, with their left edges aligned.
            mButtons_mc.y = mStampSetView_mc.y + mStampSetView_mc.height;

        } // AddButtons //

        private void RemoveViews()
        {

            if (mStampSetView_mc != null)
            {
                // The grid is destroyed before it is taken off the display list.
                mStampSetView_mc.Destroy();
                mView_mc.removeChild(mStampSetView_mc);
                mStampSetView_mc = null;
            }


            if (mCancel_btn != null)
            {
                mCancel_btn.Destroy();
                mCancel_btn = null;
            }

            if (mChangeOK_btn != null)
            {
                mChangeOK_btn.Destroy();
                mChangeOK_btn = null;
            }

            if (mButtons_mc != null)
            {
                mView_mc.removeChild(mButtons_mc);
                mButtons_mc = null;
            }

        }// RemoveViews //
    }
}
