/*
 * Wraps a TableView in a scrolling list of T cells, scaled from a 1024-wide design to the content
 * width. UpdateTableRect must run first: it measures a template cell, scales it and builds the
 * table, wiring in this class's private delegates for cell count, cell rectangles and cell
 * creation. UpdateCellCount then sets the content height and reloads cells, while caller-supplied
 * delegates create and fill them. Children added through AddScrollViewChild push every cell down
 * through a shared start offset, and an optional empty clip shows only at zero cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Views
{
	public class ListView<T> : AppDisplayObjectContainer where T : AbstractCell, new()
	{
		private TableView mTableView_mc;

		private MovieClip mEmpty_mc;

		private Rect mContentRect;

		private float mResizedScale;

		private Rect mRectPerCell;

		private int mCellCount;

		private float mStartCellY;

		private bool mWasMinScrollY;

		private bool mMaskEnabled;

		private bool mScrollBarHidden;

		private Func<T> mDelegateCreateNewCell;

		private Action<T> mDelegateUpdateCell;

		private Action mScrollToBottomCallback;

		private Func<int, float> mDelegateGetCellHeightCallback;

		public ListView(MovieClip empty_mc, Func<T> delegateCreateNewCell, Action<T> delegateUpdateCell, Action scrollToBottomCallback = null, Func<int, float> delegateGetCellHeight = null)
		{
			mDelegateCreateNewCell = delegateCreateNewCell;
			mDelegateUpdateCell = delegateUpdateCell;
			mScrollToBottomCallback = scrollToBottomCallback;
			mDelegateGetCellHeightCallback = delegateGetCellHeight;
			// AddAsset runs before AddEmpty, which adds the empty clip to mAsset_mc.
			AddAsset(null);
			mEmpty_mc = empty_mc;
			if (mEmpty_mc != null)
			{
				AddEmpty();
			}
		}

		public void ScrollToTop()
		{
			// Uses float.MaxValue for the top, the same value the getter reports when no table
			// exists; offsets fall as the list moves down, as ScrollToIndex shows.
			ScrollY = float.MaxValue;
		}

		public void StopScroll()
		{
			ScrollY = ScrollY;
		}

		public void ScrollToIndex(int index, float time = 0.8f)
		{
			// Needs the table built by UpdateTableRect. Example: PaddingTop 10 and cell y 200 give
			// a target of -190, eased over time seconds.
			float scrollY = mTableView_mc.PaddingTop - DelegateCellRect(index).y;
			mTableView_mc.ScrollTo(scrollY, time, "easeOutExpo");
		}

		public float DefaultCellHeight
		{
			get
			{
				return mRectPerCell.height;
			}
		}

		public float ScrollY
		{
			get
			{
				if (mTableView_mc == null)
				{
					return float.MaxValue;
				}
				return mTableView_mc.ScrollY;
			}
			set
			{
				if (!(mTableView_mc == null))
				{
					mTableView_mc.ScrollY = value;
				}
			}
		}

		public bool MaskEnabled
		{
			get
			{
				return mMaskEnabled;
			}
			set
			{
				mMaskEnabled = value;
				if (mTableView_mc != null)
				{
					mTableView_mc.MaskEnabled = mMaskEnabled;
				}
			}
		}

		public bool ScrollBarHidden
		{
			get
			{
				return mScrollBarHidden;
			}
			set
			{
				mScrollBarHidden = value;
				if (mTableView_mc != null)
				{
					mTableView_mc.ScrollBarHidden = mScrollBarHidden;
				}
			}
		}

		public List<T> VisibleCells
		{
			get
			{
				return mTableView_mc.VisibleCells.Cast<T>().ToList();
			}
		}

		public override void Destroy()
		{
			RemoveEmpty();
			RemoveTable();
			mDelegateCreateNewCell = null;
			mDelegateUpdateCell = null;
			mScrollToBottomCallback = null;
			mDelegateGetCellHeightCallback = null;
			base.Destroy();
		}

		public void UpdateTableRect(Rect contentRect, float cellHeightOffset = 0f, float paddingTop = 0f, float paddingBottom = 0f, float paddingLeft = 0f)
		{
			// Rebuilds only when no table exists or the rectangle changed; otherwise the padding
			// and offset arguments are ignored. Example: width 512 gives scale 0.5, so a 1000 by
			// 100 template with offset 20 becomes 500 by 60, centred at x 6.
			if (!(mTableView_mc != null) || !(mContentRect == contentRect))
			{
				mContentRect = contentRect;
				mResizedScale = mContentRect.width / 1024f;
				// A throwaway cell supplies the base size and is destroyed at once.
				T cell = new T();
				mRectPerCell = cell.GetRect();
				cell.Destroy();
				mRectPerCell.width *= mResizedScale;
				mRectPerCell.height += cellHeightOffset;
				mRectPerCell.height *= mResizedScale;
				mRectPerCell.x = (mContentRect.width - mRectPerCell.width) * 0.5f;
				AddTable(paddingTop, paddingBottom, paddingLeft);
				if (mEmpty_mc != null)
				{
					Scale(mEmpty_mc, mResizedScale);
					mEmpty_mc.x = mContentRect.center.x;
					mEmpty_mc.y = mContentRect.center.y;
				}
			}
		}

		public void UpdateCellCount(int cellCount)
		{
			mCellCount = cellCount;
			if (mTableView_mc != null)
			{
				Vector2 contentSize = mTableView_mc.ContentSize;
				int index = mCellCount - 1;
				// Content height is the bottom of the last cell. Example: five cells of height 60
				// with start 0 put index 4 at y 240, giving 300.
				contentSize.y = DelegateCellRect(index).y + GetCurrentCellHeight(index);
				mTableView_mc.ContentSize = contentSize;
				mTableView_mc.ReloadVisibleCells();
			}
			if (mEmpty_mc != null)
			{
				mEmpty_mc.visible = cellCount == 0;
			}
		}

		public void AddScrollViewChild(DisplayObject child, float paddingTop = 0f, float paddingBottom = 0f)
		{
			if (!(mTableView_mc == null))
			{
				mTableView_mc.ScrollView.addChild(child);
				Scale(child, mResizedScale);
				child.x = (mContentRect.width - child.width) * 0.5f;
				// Each child stacks below the previous one and advances mStartCellY, which offsets
				// every cell rectangle; it does nothing until UpdateTableRect has built the table.
				child.y = mStartCellY + paddingTop * mResizedScale;
				mStartCellY = child.y + child.height + paddingBottom * mResizedScale;
			}
		}

		public void ReloadVisibleCells()
		{
			if (!(mTableView_mc == null))
			{
				mTableView_mc.ReloadVisibleCells();
			}
		}

		public List<T> GetVisibleCells()
		{
			return mTableView_mc.VisibleCells.Cast<T>().ToList();
		}

		private void AddTable(float paddingTop, float paddingBottom, float paddingLeft)
		{
			RemoveTable();
			mTableView_mc = new TableView(mContentRect.width, mContentRect.height, paddingTop * mResizedScale, paddingBottom * mResizedScale, paddingLeft * mResizedScale);
			mTableView_mc.MaskEnabled = mMaskEnabled;
			mTableView_mc.x = mContentRect.x;
			mTableView_mc.y = mContentRect.y;
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			mTableView_mc.ScrollCallback = OnScroll;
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

		private void AddEmpty()
		{
			mEmpty_mc.mouseEnabled = false;
			mEmpty_mc.visible = false;
			mAsset_mc.addChild(mEmpty_mc);
		}

		private void RemoveEmpty()
		{
			if (mEmpty_mc != null)
			{
				mAsset_mc.removeChild(mEmpty_mc);
				mEmpty_mc = null;
			}
		}

		private int DelegateNumOfCells()
		{
			return mCellCount;
		}

		private Rect DelegateCellRect(int index)
		{
			if (mDelegateGetCellHeightCallback == null)
			{
				// Writes y into the shared mRectPerCell and returns a copy of that struct, so all
				// cells share its width, height and x.
				mRectPerCell.y = (float)index * DefaultCellHeight + mStartCellY;
			}
			else
			{
				float cellY = mStartCellY;
				// With a height callback, y is the start offset plus the heights of all earlier
				// cells, costing index steps per call. Example: heights 50 and 70 put index 2 at
				// start plus 120.
				for (int i = 1; i <= index; i++)
				{
					cellY += GetCurrentCellHeight(i - 1);
				}
				mRectPerCell.y = cellY;
			}
			return mRectPerCell;
		}

		private float GetCurrentCellHeight(int index)
		{
			if (mDelegateGetCellHeightCallback == null)
			{
				return DefaultCellHeight;
			}
			return mDelegateGetCellHeightCallback(index);
		}

		private DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			T cell = (T)null;
			// Only new cells are scaled; recycled cells already carry that scale.
			if (reuseCell == null)
			{
				cell = mDelegateCreateNewCell();
				Scale(cell, mResizedScale);
			}
			else
			{
				cell = (reuseCell as T);
			}
			// Index is assigned before the update delegate runs so the delegate can read it.
			cell.Index = index;
			mDelegateUpdateCell(cell);
			return cell;
		}

		private void OnScroll(float scrollY)
		{
			// Edge-triggered: the callback fires when the table reaches its minimum scroll, and
			// again only after it has left it.
			if (!mWasMinScrollY && mTableView_mc.IsMinScrollY && mScrollToBottomCallback != null)
			{
				mScrollToBottomCallback();
			}
			mWasMinScrollY = mTableView_mc.IsMinScrollY;
		}
	}
}
