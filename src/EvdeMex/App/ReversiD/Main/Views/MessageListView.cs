/*
 * Lists messages in a TableView with uniform rows. The row rect is MessageCell.CELL_RECT, scaled
 * to the tab-bar-excluded layout, given a 5-unit scaled gap and centred. The table pulls the row
 * count, rects and cells through delegates, and a tapped cell reports its current Index through
 * the selection callback.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
using System;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

public class MessageListView : AppDisplayObjectContainer {
	// ========================================
	protected Action<int> mSelectedCallback;
	private ImmutableMessageListModel mMessageList;
	private float mResizedScale;
	private Rect mContentRect;
	private Rect mCellPerRect;
	private TableView mTableView_mc = null;

	// ========================================
	public MessageListView(ImmutableMessageListModel messages, Action<int> selectedCallback) {
		mMessageList = messages;
		mSelectedCallback = selectedCallback;

		mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
		mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
		mCellPerRect = MessageCell.CELL_RECT;
		mCellPerRect.width *= mResizedScale;
		mCellPerRect.height *= mResizedScale;
		// The extra height is the gap between rows, so each row's slot is taller than the cell
		// drawn in it.
		mCellPerRect.height += 5.0f * mResizedScale;
		mCellPerRect.x = (mContentRect.width - mCellPerRect.width) * 0.5f;

		AddChildren();
		Layout();
	}

	public override void Destroy() {
		RemoveTable();
		mMessageList = null;
		mSelectedCallback = null;
		base.Destroy();
	}

	private int DelegateNumOfCells() {
		return mMessageList.Count;
	}

	private Rect DelegateCellRect(int index) {
		// Rows are uniform. Example: a slot height of 105 puts index 3 at y = 315.
		mCellPerRect.y = index * mCellPerRect.height;
		return mCellPerRect;
	}

	private DisplayObject DelegateCreateCell(int index, object reuseCell) {
		MessageCell cell = null;
		if(reuseCell == null) {
			cell = CreateMessageCell();
		}else {
			cell = reuseCell as MessageCell;
		}

		cell.Index = index;
		ImmutableMessageModel messageData = mMessageList[index];
		cell.Update(messageData);

		return cell;
	}

	protected override void Layout() {
		base.Layout();
	}

	/// <summary>
	/// Subclasses can override this to supply a different cell. The callback reads sender.Index,
	/// which DelegateCreateCell rebinds each time the cell is reused.
	/// </summary>
	protected virtual MessageCell CreateMessageCell() {
		MessageCell cell = new MessageCell((sender) => {
			mSelectedCallback(sender.Index);
		});
		Scale(cell, mResizedScale);

		return cell;
	}

	private void AddChildren() {
		AddAsset();
		AddTableView();
	}

	private void AddTableView() {
		mTableView_mc = new TableView(mContentRect.width, mContentRect.height, 30.0f * mResizedScale, 30.0f * mResizedScale);
		mTableView_mc.x = mContentRect.x;
		mTableView_mc.y = mContentRect.y;
		mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
		mTableView_mc.DelegateCellRect = DelegateCellRect;
		mTableView_mc.DelegateCreateCell = DelegateCreateCell;

		mAsset_mc.addChild(mTableView_mc);

		ReloadTable();
	}

	private void ReloadTable() {
		Vector2 size = mTableView_mc.ContentSize;
		// With an empty list the index is -1, giving y = -height and yMax = 0, so the content
		// height becomes zero.
		size.y = DelegateCellRect(mMessageList.Count - 1).yMax;
		mTableView_mc.ContentSize = size;

		mTableView_mc.ReloadVisibleCells();
	}

	private void RemoveTable() {
		if(mTableView_mc != null) {
			mTableView_mc.Destroy();
			mAsset_mc.removeChild(mTableView_mc);
			mTableView_mc = null;
		}
	}
}
}
