/*
 * Provides a scroll view that keeps display objects only for the cells overlapping the viewport
 * and recycles the rest. Callers supply three delegates: the cell count, a cell's rectangle in
 * content coordinates, and a factory that receives an index plus a pooled cell or null.
 * UpdateVisibleItems runs on every scroll and from ReloadVisibleCells. It scans from StartIndex,
 * records which cells overlap, hides and pools the cells no longer needed, then creates or reuses
 * a cell for each visible index and positions it. Rectangles are cached per index until the next
 * reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Views
{
    public class TableView : ScrollView
    {
        /// <summary>
        /// Every cell ever created; the pool and the visible map only hold cells from this list.
        /// </summary>
        protected List<DisplayObject> mCells;
        /// <summary>
        /// Rebuilt on each update from the cells that are no longer mapped to an index.
        /// </summary>
        protected List<DisplayObject> mReuseCells; // 汎用化:mInVisibleCells
        /// <summary>
        /// Maps an index to its cell; a null value marks an index that has just become visible and
        /// still needs a cell.
        /// </summary>
        protected Dictionary<int, DisplayObject> mVisibleCells;
        protected List<int> mTempVisibleCellIndexes;
        /// <summary>
        /// The viewport in content coordinates; its y follows the scroll position.
        /// </summary>
        protected Rect mScrollRect = new Rect();
        /// <summary>
        /// Cleared only by ReloadVisibleCells, so changed cell sizes need a reload.
        /// </summary>
        protected Dictionary<int, Rect> mCachedCellRects; // 汎用化:rect_keep_dictionary

        public TableView(float clipW, float clipH, float paddingTop = 0, float paddingBottom = 0, float paddingLeft = 0) : base(clipW, clipH, paddingTop, paddingBottom, paddingLeft)
        {
            mCells = new List<DisplayObject>();
            mReuseCells = new List<DisplayObject>();
            mVisibleCells = new Dictionary<int, DisplayObject>();
            mTempVisibleCellIndexes = new List<int>();
            mCachedCellRects = new Dictionary<int, Rect>();
            StartIndex = 0;
        }

        public override void Destroy()
        {
            // Only cells that are AppDisplayObjectContainer get Destroy; any other cell is simply
            // dropped.
            foreach (var cell in mCells)
            {
                var appDisplayObjectContainer = cell as AppDisplayObjectContainer;
                if (appDisplayObjectContainer != null)
                {
                    appDisplayObjectContainer.Destroy();
                }
            }

            mCells = null;
            mReuseCells = null;
            mVisibleCells = null;
            mTempVisibleCellIndexes = null;
            mCachedCellRects = null;

            DelegateNumOfCells = null;
            DelegateCellRect = null;
            DelegateCreateCell = null;

            base.Destroy();
        }

        public Func<int> DelegateNumOfCells { get; set; }

        public Func<int, Rect> DelegateCellRect { get; set; }

        public Func<int, DisplayObject, DisplayObject> DelegateCreateCell { get; set; }

        public DisplayObjectContainer ScrollView
        {
            get { return mScroll_mc; }
        }

        /// <summary>
        /// Indexes below this are never scanned or shown.
        /// </summary>
        public int StartIndex { get; set; }

        public void ReloadVisibleCells()
        {
            if (DelegateNumOfCells == null)
            {
                return;
            }

            // The viewport size is taken from the mask; its y is set in UpdateVisibleItems.
            mScrollRect = new Rect(0, 0, MaskRect.width, MaskRect.height);

            // Emptying the map makes every cell a pool candidate, so every visible cell goes back
            // through DelegateCreateCell and can be rebound to new data.
            foreach (var cell in mVisibleCells.Values)
            {
                cell.visible = false;
            }
            mVisibleCells.Clear();
            mCachedCellRects.Clear();

            UpdateVisibleItems();
        }

        public List<DisplayObject> VisibleCells
        {
            get
            {
                var list = new List<DisplayObject>();
                foreach (var cell in mVisibleCells.Values)
                {
                    list.Add(cell);
                }
                return list;
            }
        }

        public DisplayObject CellAtIndex(int index)
        {
            // Null for any index that is not currently visible.
            return mVisibleCells.ContainsKey(index) ? mVisibleCells[index] : null;
        }

        public int GetIndex(DisplayObject cell)
        {
            foreach (var index in mVisibleCells.Keys)
            {
                if (mVisibleCells[index] == cell)
                {
                    return index;
                }
            }
            // -1 when the cell is not currently mapped to an index.
            return -1;
        }

        public List<DisplayObject> Cells
        {
            get { return mCells; }
        }

        // NOTE: AddAsset() or addChild()
        protected DisplayObject CreateCell(int index)
        {
            DisplayObject cell = null;
            var isReused = false;
            // Takes the first pooled cell when there is one.
            if (mReuseCells.Count > 0) // NOTE: from pool
            {
                cell = mReuseCells[0];
                mReuseCells.RemoveAt(0);
                isReused = true;
            }

            if (DelegateCreateCell != null)
            {
                // The factory gets the pooled cell or null and returns the cell to use.
                cell = DelegateCreateCell(index, cell);
            }

            // Only new cells are added to the container and to mCells; reused ones are already
            // there.
            if (!isReused)
            {
                // Index 0 puts each new cell behind the existing ones.
                mScroll_mc.addChildAt(cell, 0);
                mCells.Add(cell);
            }

            if (!cell.visible)
            {
                cell.visible = true;
            }

            return cell;
        }

        protected Rect GetCellRect(int index)
        {
            if (mCachedCellRects.ContainsKey(index)) // NOTE: ContainsKey()は重いかもしれない
            {
                return mCachedCellRects[index];
            }

            // Without a delegate an empty Rect is cached, and it never overlaps the viewport.
            var rect = DelegateCellRect != null ? DelegateCellRect(index) : new Rect();
            mCachedCellRects[index] = rect;

            return rect;
        }

        protected void UpdateVisibleItems()
        {
            mTempVisibleCellIndexes.Clear();
            mReuseCells.Clear();

            // Content moves up as the user scrolls, so a content y of -300 gives a viewport y of
            // 300.
            mScrollRect.y = -mScroll_mc.y;

            if (DelegateNumOfCells == null)
            {
                return;
            }

            int count = DelegateNumOfCells();
            bool foundVisibleItem = false;
            // Example: cells 100 high stacked from y = 0, with the viewport at y = 250 and 300
            // high. Indexes 2 to 5 overlap, index 6 (600 to 700) does not, and the loop stops
            // there.
            for (int i = StartIndex; i < count; i++)
            {
                var cellRect = GetCellRect(i);

                if (mScrollRect.Overlaps(cellRect))
                {
                    mTempVisibleCellIndexes.Add(i);

                    if (!mVisibleCells.ContainsKey(i))
                    {
                        // A placeholder that is filled with a cell in the final pass.
                        mVisibleCells[i] = null;
                    }

                    foundVisibleItem = true;
                }
                else // NOTE: 重なっていない
                {
                    if (mVisibleCells.ContainsKey(i))
                    {
                        // A cell that has scrolled out is hidden and unmapped at once.
                        mVisibleCells[i].visible = false;
                        mVisibleCells.Remove(i);
                    }

                    // Stopping at the first gap after a visible cell assumes the rectangles are
                    // ordered along the scroll direction. Mapped indexes past the gap are removed
                    // by the sweep below.
                    if (foundVisibleItem)
                    {
                        // NOTE: 可能性のある領域を飛ばして探索しない。可視要素が見つからない場合はDictionaryを走査する。
                        break;
                    }
                }
            }

            // The keys are copied with ToList so entries can be removed while iterating.
            mVisibleCells.Keys.ToList().ForEach((index) =>
            {
                if (!mTempVisibleCellIndexes.Contains(index))
                {
                    mVisibleCells.Remove(index);
                }
            });

            // Any cell no longer mapped is hidden and pooled for CreateCell.
            mCells.ForEach((cell) =>
            {
                if (!mVisibleCells.ContainsValue(cell))
                {
                    cell.visible = false;
                    mReuseCells.Add(cell);
                }
            });

            // Every visible index gets a cell and is repositioned on each update, including cells
            // that were already shown.
            mTempVisibleCellIndexes.ForEach((i) =>
            {
                var cell = mVisibleCells[i];
                if (cell == null)
                {
                    cell = CreateCell(i);
                    mVisibleCells[i] = cell;
                }

                var cellRect = GetCellRect(i);
                cell.x = cellRect.x;
                cell.y = cellRect.y;
            });
        }

        /// <summary>
        /// Each scroll recomputes the visible set.
        /// </summary>
        protected override void OnScroll()
        {
            base.OnScroll();
            UpdateVisibleItems();
        }

        private void Dump()
        {

        }
    }
}
