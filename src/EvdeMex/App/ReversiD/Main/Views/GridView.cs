/*
 * Lays out a vertically scrolling grid with a fixed number of columns on top of a TableView. The
 * content rect sets a scale of width / 1024, which sizes every cell and every padding value. The
 * TableView gets the cell count, each cell's rect and each cell's display object through three
 * delegates here. Creating and filling the cells is handed on to the caller's DelegateCreateCell
 * and DelegateUpdateCell. Call UpdateTableRect before UpdateCellCount, because content height is
 * set only while a table exists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using pumpkin.display;
using pumpkin.events;

using EvdeMex.App.ReversiD.Common;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// ScrollTableViewを
    /// 縦スクロールリストのGridView用に拡張
    /// 列数を限定します
    /// </summary>
    public class GridView<T> : AppDisplayObjectContainer
        where T : DisplayObject, IGridCell, new()
    {
        private TableView mTableView_mc;
        private Rect mContentRect;
        private float mResizedScale;
        private Vector2 mCellSize;
        private int mCellCount;
        /// <summary>
        /// Column count: cell index i lands in column i % mMaxCol and row i / mMaxCol.
        /// </summary>
        private int mMaxCol = 1;


        // 公開メソッド
        //---------------------------------------------
        // コンストラクタ
        public GridView(int maxCol) : base()
        {
            mMaxCol = maxCol;
            AddAsset(null);
        }

        public override void Destroy()
        {
            // Dropping the delegates releases the caller's references held by this view.
            DelegateCreateCell = null;
            DelegateUpdateCell = null;
            base.Destroy();
        }

        public Func<T> DelegateCreateCell { get; set; }
        public Action<T> DelegateUpdateCell { get; set; }

        //===============================================
        public void UpdateTableRect(Rect contentRect, float paddingTop = 0f, float paddingBottom = 0f, float paddingLeft = 0f)
        {
            // The same rect with an existing table means there is nothing to rebuild; a change in
            // padding alone does not trigger a rebuild.
            if (mTableView_mc != null && mContentRect == contentRect)
            {
                return;
            }

            mContentRect = contentRect;
            // Example: a 768-wide rect gives 0.75, so a CellSize of 300x200 becomes 225x150.
            mResizedScale = mContentRect.width / 1024f;
            // A temporary T is built only to read its CellSize.
            mCellSize = new T().CellSize * mResizedScale;

            AddTable(paddingTop, paddingBottom, paddingLeft);
        }

        public void UpdateCellCount(int cellCount)
        {
            mCellCount = cellCount;
            if (mTableView_mc != null)
            {
                var size = mTableView_mc.ContentSize;
                // Content height is the bottom of the last cell. With 0 cells the index is -1,
                // which maps to the origin, so the height is still one cell tall.
                size.y = DelegateCellRect(mCellCount - 1).yMax;
                mTableView_mc.ContentSize = size;
                mTableView_mc.ReloadVisibleCells();
            }
        }

        public void ScrollToTop()
        {
            mTableView_mc.ScrollY = float.MaxValue;
        }

        public void ShowScrollBar()
        {
            if (mTableView_mc != null)
            {
                mTableView_mc.ScrollBarHidden = false;
            }
        }

        //---------------------------------------------
        // 内部メソッド
        //===============================================
        private void AddTable(float paddingTop, float paddingBottom, float paddingLeft)
        {
            RemoveTable();

            // Padding is passed in unscaled units and scaled here by the same factor as the cells.
            mTableView_mc = new TableView(mContentRect.width, mContentRect.height, paddingTop * mResizedScale, paddingBottom * mResizedScale, paddingLeft * mResizedScale);
            mTableView_mc.MaskEnabled = true;
            mTableView_mc.x = mContentRect.x;
            mTableView_mc.y = mContentRect.y;
            mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
            mTableView_mc.DelegateCellRect = DelegateCellRect;
            mTableView_mc.DelegateCreateCell = DelegateAppearCell;

            mAsset_mc.addChild(mTableView_mc);
        }

        private void RemoveTable()
        {
            if (mTableView_mc != null)
            {
                mTableView_mc.Destroy();
                mAsset_mc.removeChild(mTableView_mc);
                mTableView_mc = null;
            }
        }

        //===============================================
        private int DelegateNumOfCells()
        {
            return mCellCount;
        }

        private Rect DelegateCellRect(int index)
        {
            var rect = new Rect();
            rect.size = mCellSize;

            if (index < 0)
            {
                rect.position = Vector2.zero;
            }
            else
            {
                // Example with mMaxCol 3: index 7 gives column 1 and row 2, so its position is
                // (cellW, 2 * cellH).
                int x = index % mMaxCol;
                int y = Mathf.FloorToInt(index / mMaxCol);
                rect.position = new Vector2(x * mCellSize.x, y * mCellSize.y);
            }

            return rect;
        }

        /// <summary>
        /// New cells come from DelegateCreateCell and are scaled once; reused cells already carry
        /// that scale and are only cast back to T. Both caller delegates must be set before the
        /// table shows any cell.
        /// </summary>
        private DisplayObject DelegateAppearCell(int index, object reuseCell)
        {
            T cell = null; ;

            if (reuseCell == null)
            {
                cell = DelegateCreateCell();
                Scale(cell, mResizedScale);
            }
            else
            {
                cell = reuseCell as T;
            }
            // Index is set before DelegateUpdateCell runs, so the callback can read which item to
            // show.
            cell.Index = index;
            DelegateUpdateCell(cell);
            return cell;
        }
    }
}
