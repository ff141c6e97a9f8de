/*
 * Lists purchasable shop events in a scrolling table confined to the rect given by the caller, or
 * shows a centred "no event" label when the list is null or empty. Every size is scaled by the
 * content width relative to 1024, so the cell template and the label track the available width.
 * BuildTable swaps between the label and the table, and the table draws rows through delegates
 * that read the stored list. Rows grow when an event carries a remaining count, and each row's y
 * is the running total of the rows above. Tapping a row hands the event model itself to the
 * callback.
 */
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using UnityEngine;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class ShopEventView : AppDisplayObjectContainer
    {
        System.Action<IShopItemEvent> mSelectedEventCallback;

        List<IShopItemEvent> mPurcasableEventList;

        Rect mContentRect;

        float mResizedScale;
        Rect mRectPerCell;
        TableView mTableView_mc;
        MovieClip mNoEventView_mc;

        public ShopEventView(Rect contentRect, System.Action<IShopItemEvent> selectEventCallback)
        {
            mContentRect = contentRect;
            mSelectedEventCallback = selectEventCallback;

            // For example, a 768-wide content rect gives a scale of 0.75.
            mResizedScale = mContentRect.width / 1024f;
            mRectPerCell = ShopEventCell.CELL_RECT;
            mRectPerCell.width *= mResizedScale;
            mRectPerCell.height *= mResizedScale;

            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            RemoveTableView();

            base.Destroy();
        }

        /// <summary>
        /// Unlike the card view, this has no reset flag: an existing table's scroll offset is
        /// always carried over to the rebuilt table.
        /// </summary>
        public void BuildTable(List<IShopItemEvent> eventList)
        {
            mPurcasableEventList = eventList;

            if (mPurcasableEventList == null || mPurcasableEventList.Count == 0)
            {
                AddNoEventView();
            }
            else
            {
                AddTableView();
            }
        }

        /// <summary>
        /// Does nothing while the empty label is showing. Otherwise it scrolls to the table's top
        /// padding offset.
        /// </summary>
        public void ScrollToTop()
        {
            if (mTableView_mc == null)
            {
                return;
            }

            mTableView_mc.ScrollY = mTableView_mc.PaddingTop;
        }

        protected override void Layout()
        {
            base.Layout();
        }

        protected void AddChildren()
        {
            AddAsset();
        }

        #region NoEventView

        /// <summary>
        /// Clears both views before creating the label, so only one is ever attached.
        /// </summary>
        void AddNoEventView()
        {
            RemoveNoEventView();
            RemoveTableView();
            mNoEventView_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "NoEventLabel");
            mNoEventView_mc.scaleY = mNoEventView_mc.scaleX = mResizedScale;
            mAsset_mc.addChild(mNoEventView_mc);
            mNoEventView_mc.x = mContentRect.center.x - mNoEventView_mc.width * 0.5f;
            // Multiplying the height by 0.49 instead of 0.5 places the label 1% of its height
            // lower than exact centring.
            mNoEventView_mc.y = mContentRect.center.y - mNoEventView_mc.height * 0.49f;
        }

        void RemoveNoEventView()
        {
            if (mNoEventView_mc != null)
            {
                mAsset_mc.removeChild(mNoEventView_mc);
                mNoEventView_mc = null;
            }
        }

        #endregion

        #region TableView

        void AddTableView()
        {
            // Captured before RemoveTableView destroys the old table, so the new table can reopen
            // at the same offset. The value is float.MaxValue on the first build.
            float currentScrollY = mTableView_mc == null ? float.MaxValue : mTableView_mc.ScrollY;

            RemoveNoEventView();
            RemoveTableView();

            float offsetY = 30f * mResizedScale;
            mTableView_mc = new TableView(mContentRect.width, mContentRect.height, offsetY, 30 * mResizedScale, 0f);
            mTableView_mc.DelegateCellRect = DelegateCellRect;
            mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
            mTableView_mc.DelegateCreateCell = DelegateCreateCell;
            mTableView_mc.x = mContentRect.x;
            mTableView_mc.y = mContentRect.y;
            // Inserted at index 0 so it sits beneath other children of the asset.
            mAsset_mc.addChildAt(mTableView_mc, 0);

            // Centres the scaled cell inside the content width.
            mRectPerCell.x = (mContentRect.width - mRectPerCell.width) * 0.5f;

            Vector2 size = mTableView_mc.ContentSize;

            if (mPurcasableEventList.Count > 0)
            {
                int lastIndex = mPurcasableEventList.Count - 1;
                // Content height is the last row's y plus its own height, and that y is itself the
                // sum of all earlier rows.
                size.y = DelegateCellRect(lastIndex).y + GetCellHeight(lastIndex);
            }
            else
            {
                size.y = 0f;
            }

            mTableView_mc.ContentSize = size;

            mTableView_mc.ScrollY = currentScrollY;
            mTableView_mc.ReloadVisibleCells();
        }

        void RemoveTableView()
        {
            if (mTableView_mc != null)
            {
                mTableView_mc.Destroy();
                mAsset_mc.removeChild(mTableView_mc);
                mTableView_mc = null;
            }
        }

        int DelegateNumOfCells()
        {
            return mPurcasableEventList.Count;
        }

        /// <summary>
        /// Accumulates the heights of rows 0 to index-1. For example, with rows of 150 and 190,
        /// index 2 gets y = 340. The shared template's y is overwritten and a copy is returned.
        /// </summary>
        Rect DelegateCellRect(int index)
        {
            float y = 0f;
            for (int i = 1; i <= index; i++)
            {
                y += GetCellHeight(i - 1);
            }
            mRectPerCell.y = y;
            return mRectPerCell;
        }

        float GetCellHeight(int index)
        {
            float height = 0f;
            // Only RemainCount is checked here. Any value other than -1 adds
            // TRADABLE_COUNT_HEIGHT.
            if (mPurcasableEventList[index].RemainCount == -1)
            {
                height = mRectPerCell.height;
            }
            else
            {
                height = mRectPerCell.height + ShopEventCell.TRADABLE_COUNT_HEIGHT;
            }
            return height;
        }

        DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            ShopEventCell cell = null;
            if (reuseCell == null)
            {
                cell = new ShopEventCell((sender) =>
                {
                    // Looks the event up by the cell's current Index in whatever list is stored at
                    // tap time.
                    mSelectedEventCallback(mPurcasableEventList[sender.Index]);
                });
                Scale(cell, mResizedScale);
            }
            else
            {
                cell = reuseCell as ShopEventCell;
            }

            // Reused cells are re-indexed and refreshed for the row they now display.
            cell.Index = index;
            cell.Update(mPurcasableEventList[index], true);
            return cell;
        }
        #endregion
    }
}
