/*
 * Shows one page of a two-dimensional stamp grid: a board with three tabs and nine thumbnail
 * buttons. The selected tab gives the first index and the button position the second index into
 * mStampSet. Update rebuilds that array from a stamp list and UpdateChecked marks cells; both then
 * redraw the current tab through OnSelectTab, which is also the tab view's callback. A tap reports
 * the [tab, slot] index and the stamp there, which may be null. It goes to the long-press callback
 * when the button registered a long touch and that callback exists, otherwise to the normal
 * callback.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Interfaces;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Views
{
    public class StampSetView : AppDisplayObjectContainer
    {
        /// <summary>
        /// First index is the tab and second is the slot; an empty slot is null.
        /// </summary>
        private IStamp[,] mStampSet;
        private const int BUTTON_COUNT = 9;

        private TabView mTab_mc;
        private List<StampThumbnail> mStampButtons;
        private Action<int[], IStamp> mSelectedCallback;
        private Action<int[], IStamp> mLongSelectedCallback;
        private bool mEnableEmptyButton;
        /// <summary>
        /// Has the same shape as mStampSet and is replaced by every Update.
        /// </summary>
        private bool[,] mCheckedSet;

        public StampSetView(Action<int[], IStamp> selectedCallback, Action<int[], IStamp> longSelectedCallback = null)
        {
            mSelectedCallback = selectedCallback;
            mLongSelectedCallback = longSelectedCallback;
            AddChildren();
        }

        /// <summary>
        /// When true, empty slots stay visible, and tapping one reports a null stamp.
        /// </summary>
        public bool EnableEmptyButton
        {
            set { mEnableEmptyButton = value; }
            get { return mEnableEmptyButton; }
        }

        public void Update(List<IStamp> stampList, int setCount0, int setCount1, Dictionary<IStamp, int[]> orderedIndexes = null)
        {
            // Both arrays are reallocated, so every previous stamp and check mark is dropped;
            // UpdateChecked must be called again after Update.
            mStampSet = new IStamp[setCount0, setCount1];
            mCheckedSet = new bool[setCount0, setCount1];

            for (int i = 0, count = stampList.Count; i  < count; i++)
            {
                var stamp = stampList[i];

                int[] index = null;
                // An entry in orderedIndexes overrides the stamp's own SetIndex. For example, a
                // map value of [1, 4] puts the stamp on tab 1, slot 4.
                if (orderedIndexes == null || !orderedIndexes.TryGetValue(stamp, out index))
                {
                    index = stamp.SetIndex;
                }

                // Stamps without an index are left out; the indexes that are used must lie within
                // setCount0 by setCount1.
                if (index != null)
                {
                    mStampSet[index[0], index[1]] = stamp;
                }
            }

            // Redraws the tab that is currently selected with the new data.
            OnSelectTab(mTab_mc, mTab_mc.SelectedIndex);
        }

        public void UpdateChecked(List<int[]> checkedIndexList)
        {
            // Before the first Update there is nothing to mark. This method only sets marks; it
            // never clears them.
            if (mCheckedSet == null)
            {
                return;
            }

            for (int i = 0, count = checkedIndexList.Count; i  < count; i++)
            {
                var index = checkedIndexList[i];
                mCheckedSet[index[0], index[1]] = true;
            }
            OnSelectTab(mTab_mc, mTab_mc.SelectedIndex);
        }

        public int TabIndex
        {
            get { return mTab_mc == null ? 0 : mTab_mc.SelectedIndex; }

            set
            {
                if (mTab_mc != null)
                {
                    // The tab view is moved first and then the buttons are redrawn explicitly.
                    mTab_mc.Update(value);
                    OnSelectTab(mTab_mc, value);
                }
            } 
        }

        public override void Destroy()
        {
            if (mTab_mc != null)
            {
                mTab_mc.Destroy();
                mTab_mc = null;
            }

            if (mStampButtons != null)
            {
                foreach (var button in mStampButtons)
                {
                    button.Destroy();
                }
                mStampButtons = null;
            }

            mSelectedCallback = null;
            mLongSelectedCallback = null;
            base.Destroy();
        }

        private void AddChildren()
        {
            var asset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_STAMP_UI, "StampSetBoard");
            asset_mc.stopAll();
            AddAsset(asset_mc);

            AddTabView();
            AddStampButtons();
        }

        private void AddTabView()
        {
            var tabView_mc = mAsset_mc.AsMovieClip("tab_mc");
            // Three tabs, so setCount0 must cover tab indexes 0 to 2; OnSelectTab receives each
            // tab change.
            mTab_mc = new TabView(tabView_mc, 3, OnSelectTab);
            mAsset_mc.addChild(mTab_mc);
        }

        private void AddStampButtons()
        {
            mStampButtons = new List<StampThumbnail>();
            for (int i = 0; i < BUTTON_COUNT; ++i)
            {
                // The board asset must contain clips btn_0 to btn_8.
                var asset_mc = mAsset_mc.AsMovieClip("btn_" + i);
                var button = new StampThumbnail(asset_mc, OnSelectStampButton);
                mAsset_mc.addChild(button);

                // Index records the slot so a tap can be turned back into a grid position.
                button.Index = i;
                mStampButtons.Add(button);
            }
        }

        private void OnSelectTab(TabView tabView, int newTabIndex)
        {
            if (mStampSet == null || mStampButtons == null)
            {
                return;
            }

            // Slots 0 to 8 are read for the tab, so setCount1 must be at least 9.
            for (int i = 0; i < BUTTON_COUNT; ++i)
            {
                var stamp = mStampSet[newTabIndex, i];
                var thumb = mStampButtons[i];
                // A hidden button keeps its old stamp; it is only refreshed when it becomes
                // visible again.
                thumb.visible = stamp != null || mEnableEmptyButton;

                if (thumb.visible)
                {
                    thumb.UpdateStamp(stamp);

                    var isChecked = mCheckedSet[newTabIndex, i];
                    thumb.UpdateStampChecked(isChecked);
                }
            }
        }

        private void OnSelectStampButton(StampThumbnail stampButton)
        {
            // The index is built from the current tab and the button's slot when the tap happens.
            var index = new int[] { mTab_mc.SelectedIndex, stampButton.Index };

            if (stampButton.IsLongTouch && mLongSelectedCallback != null)
            {
                mLongSelectedCallback(index, mStampSet[index[0], index[1]]);
            }
            else if (mSelectedCallback != null)
            {
                mSelectedCallback(index, mStampSet[index[0], index[1]]);
            }
        }
    }
}
