/*
 * Shows the found PvP opponents as a scrolling table above a footer that holds cancel and back
 * buttons. The footer is placed first, and the table fills the space between the navigation bar
 * and the footer. Each cell reports its index together with a flag telling whether the leader card
 * was tapped. Rows are drawn on demand from the opponent list passed in. Destroy releases the
 * table, the buttons and the callbacks.
 */
using System;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// The opponents found, one cell each in a scrolling table, over a footer with the cancel and
	/// back buttons. A tap on a cell reports its index, and whether the leader card was tapped.
	/// </summary>
	public class OpponentListView : AppDisplayObjectContainer
	{
		private PvPReadyType mReadyType;
		private PvPBattleOpponentListModel mOpponents;
		private Action<int, bool> mSelectedCallback;
		private Action mCancelCallback;
		private Action mBackCallback;

		private float mResizedScale;
		private Rect mRectPerCell;
		private TableView mTableView_mc;
		private MovieClip mFooter_mc;
		private UIShiftDownButton mCancelButton;
		private UIShiftDownButton mBackButton;

		public OpponentListView(PvPReadyType readyType, PvPBattleOpponentListModel opponents,
			Action<int, bool> selectedCallback, Action cancelCallback, Action backCallback)
		{
			mReadyType = readyType;
			mOpponents = opponents;
			mSelectedCallback = selectedCallback;
			mCancelCallback = cancelCallback;
			mBackCallback = backCallback;
			mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;

			AddChildren();
			Layout();
			// The table is sized from the footer, so the footer comes first.
			AddTableView();
		}

		public override void Destroy()
		{
			RemoveTableView();
			mCancelButton.Destroy();
			mBackButton.Destroy();
			mSelectedCallback = null;
			mCancelCallback = null;
			mBackCallback = null;
			base.Destroy();
		}

		private void AddChildren()
		{
			// The view has no clip of its own. The footer and the table are both added under
			// mAsset_mc.
			AddAsset(null);

			mFooter_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY, "OpponentListFooter");
			Scale(mFooter_mc, LayoutUtils.SCALE_X);
			// The footer is pinned to the bottom of the stage, just above the tab bar, using its
			// height after scaling.
			mFooter_mc.y = LayoutUtils.STAGE_H - LayoutUtils.TAB_BAR_H - mFooter_mc.height;
			mAsset_mc.addChild(mFooter_mc);

			mCancelButton = new UIShiftDownButton(AsMovieClip(mFooter_mc, "cancel_btn"), sender => {
				if (mCancelCallback != null) {
					mCancelCallback();
				}
			});
			mBackButton = new UIShiftDownButton(AsMovieClip(mFooter_mc, "back_btn"), sender => {
				if (mBackCallback != null) {
					mBackCallback();
				}
			});
		}

		private void AddTableView()
		{
			RemoveTableView();

			float topH = LayoutUtils.NAV_BAR_H;
			// This height covers the footer and the tab bar below it, so the table ends where the
			// footer starts.
			float bottomH = LayoutUtils.STAGE_H - mFooter_mc.y;
			Rect viewRect = LayoutUtils.CalculateContentRect(topH, bottomH);

			// The gap between cells is scaled together with the cells.
			float marginBetweenCells = 30f * mResizedScale;
			mRectPerCell = OpponentInviteCell.CELL_RECT;
			mRectPerCell.width *= mResizedScale;
			mRectPerCell.height *= mResizedScale;
			mRectPerCell.x = (viewRect.width - mRectPerCell.width) * 0.5f;

			// The same scaled gap is also passed to the TableView constructor, next to the cell
			// stride below.
			mTableView_mc = new TableView(viewRect.width, viewRect.height, marginBetweenCells, marginBetweenCells, 0);
			mTableView_mc.x = viewRect.x;
			mTableView_mc.y = viewRect.y;
			mTableView_mc.DelegateNumOfCells = () => mOpponents == null ? 0 : mOpponents.Count;
			// Each row starts one cell height plus one gap below the previous one. Row 2 with h =
			// 300 and a gap of 30 starts at 660.
			mTableView_mc.DelegateCellRect = index => new Rect(mRectPerCell.x, index * (mRectPerCell.height + marginBetweenCells), mRectPerCell.width, mRectPerCell.height);
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			mAsset_mc.addChild(mTableView_mc);

			int count = mOpponents == null ? 0 : mOpponents.Count;
			Vector2 contentSize = mTableView_mc.ContentSize;
			// Three opponents with h = 300 and a gap of 30 give a content height of 3 * 330 = 990.
			// A null list gives 0.
			contentSize.y = count * (mRectPerCell.height + marginBetweenCells);
			mTableView_mc.ContentSize = contentSize;
			mTableView_mc.ReloadVisibleCells();
		}

		private DisplayObject DelegateCreateCell(int index, DisplayObject reuseCell)
		{
			OpponentInviteCell cell = reuseCell as OpponentInviteCell;
			if (cell == null) {
				cell = new OpponentInviteCell(sender => {
					if (mSelectedCallback != null) {
						// The first handler reports true and the second reports false. Both send
						// the cell's current Index.
						mSelectedCallback(sender.Index, true);
					}
				}, sender => {
					if (mSelectedCallback != null) {
						mSelectedCallback(sender.Index, false);
					}
				});
				Scale(cell, mResizedScale);
			}
			// Reused cells are given the new row's index here, so their handlers report the row
			// they currently show.
			cell.Index = index;
			cell.Update(mOpponents[index]);
			return cell;
		}

		private void RemoveTableView()
		{
			if (mTableView_mc != null) {
				mTableView_mc.Destroy();
				// The table is removed from mAsset_mc, where AddTableView put it. This lets
				// AddTableView rebuild it safely.
				mAsset_mc.removeChild(mTableView_mc);
				mTableView_mc = null;
			}
		}
	}
}
