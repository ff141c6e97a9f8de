/*
 * Shows a modal grid where the user picks up to a maximum number of board IDs from a full list.
 * The footer either confirms the choice or clears it. On Appear the main scene is locked while an
 * asset bundle loads, and only then are the footer and grid built; Disappear stops that task and
 * tears both down. Each grid cell maps by index into the full ID list, and its checked state is
 * membership in the selected list, which callers read back through GetSelectedBoardIdList.
 * Dismissal shows an alert instead while nothing is selected.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class SelectBoardsViewController : AppViewController, IModalDismissable
	{
		static readonly int GRID_ROW = 3;
		readonly int mMaxSelectableCount;
		readonly List<string> mSelectedBoardIdList;
		readonly List<string> mAllBoardIdList;
		readonly Action mDismissCallback;

		GridView<BattleBoardCell> mGridView_mc = null;
		SelectBoardsViewFooter mFooter_mc = null;

		public SelectBoardsViewController (DisplayObjectContainer container, int maxSelectableCount, IEnumerable<string> selectedBoardIdList, IEnumerable<string> allBoardIdList, Action dismissCallback) : base (container)
		{
			Content = Content.SELECT_BOARDS;
			Title = "盤面指定";
			// At least one board is always selectable, so 0 or a negative count becomes 1. Both
			// lists are copied, and a preselection that is too long keeps only its first entries:
			// 5 preselected with a max of 3 keeps the first 3.
			mMaxSelectableCount = Math.Max (1, maxSelectableCount);
			mSelectedBoardIdList = selectedBoardIdList == null ? new List<string> () : new List<string> (selectedBoardIdList);
			mAllBoardIdList = allBoardIdList == null ? new List<string> () : new List<string> (allBoardIdList);
			if (mSelectedBoardIdList.Count > mMaxSelectableCount) {
				mSelectedBoardIdList.RemoveRange (mMaxSelectableCount, mSelectedBoardIdList.Count - mMaxSelectableCount);
			}
			mDismissCallback = dismissCallback;
		}

		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);
			StartAppearTask ();
		}
		
		public override void Disappear (bool animated)
		{
			StopAppearTask ();
			RemoveViews ();
			base.Disappear (animated);
		}

		/// <summary>
		/// Returns the live list, not a copy, so later changes show through it.
		/// </summary>
		public List<string> GetSelectedBoardIdList ()
		{
			return mSelectedBoardIdList;
		}
		
		/// <summary>
		/// The back button is honored only while a board is selected, which matches the rule in
		/// DismissModal.
		/// </summary>
		public override bool BackableByAndroidBackButton ()
		{
			return ExistSelectedBoard ();
		}

		public override NavigationBarStyle PreferredNavigationBarStyle ()
		{
			return NavigationBarStyle.THICK_ORANGE;
		}
		
		public void DismissModal ()
		{
			if (!ExistSelectedBoard ()) {
				ShowEmptyAlert ();
			} else {
				// The footer that calls this is built only when a callback was given.
				mDismissCallback ();
			}
		}

		void StartAppearTask ()
		{
			// Stops any earlier appear task so repeated Appear calls do not stack; the scene stays
			// locked until the bundle has loaded and the views are added.
			StopAppearTask ();
			MainScene.Instance.Lock ();

			RunAppearTask (
				LoadSwfBundles (
					LinkageSWF.CUSTOM_BATTLE_DETAIL
				),
				Routine.Func (() => {
					MainScene.Instance.Unlock(); AddViews();
				})
			);
		}

		void AddViews ()
		{
			AddFooter ();
			AddGridView ();
		}

		void RemoveViews ()
		{
			RemoveFooter ();
			RemoveGridView ();
		}

		void AddGridView ()
		{
			RemoveGridView ();

			mGridView_mc = new GridView<BattleBoardCell> (GRID_ROW);
			mGridView_mc.DelegateCreateCell = CreateCell;
			mGridView_mc.DelegateUpdateCell = UpdateCell;

			// The grid fills the space between the navigation bar and the footer, falling back to
			// the tab bar height when there is no footer; this is why AddViews adds the footer
			// first.
			var rect = LayoutUtils.CalculateContentRect (LayoutUtils.NAV_BAR_H, mFooter_mc == null ? LayoutUtils.TAB_BAR_H : mFooter_mc.height);
			mGridView_mc.UpdateTableRect (rect, 48, 48, 30);
			mGridView_mc.ShowScrollBar ();
			mView_mc.addChildAt (mGridView_mc, 0);

			UpdateGridView ();
		}
		
		void RemoveGridView ()
		{
			if (mGridView_mc != null) {
				mGridView_mc.Destroy ();
				mView_mc.removeChild (mGridView_mc);
				mGridView_mc = null;
			}
		}

		void AddFooter ()
		{
			RemoveFooter ();
			
			if (mDismissCallback == null) {
				return;
			}

			mFooter_mc = new SelectBoardsViewFooter (() => DismissModal (), () => ClearSelectedBoards ());
			mView_mc.addChild (mFooter_mc);
		}
		
		void RemoveFooter ()
		{
			if (mFooter_mc != null) {
				mFooter_mc.Destroy ();
				mView_mc.removeChild (mFooter_mc);
				mFooter_mc = null;
			}
		}

		BattleBoardCell CreateCell ()
		{
			var cell = new BattleBoardCell ((sender) => OnSelectCell(sender));
			return cell;
		}

		/// <summary>
		/// Toggles the tapped board. Checking is refused with an alert when the selection is full,
		/// e.g. a max of 3 with 3 already selected; unchecking is always allowed. Only the tapped
		/// cell is redrawn.
		/// </summary>
		void OnSelectCell (BattleBoardCell cell)
		{
			var boardId = mAllBoardIdList [cell.Index];
			var toChecked = !Checked (boardId);

			if (toChecked && mMaxSelectableCount <= mSelectedBoardIdList.Count) {
				ShowMaxErrorAlert ();
				return;
			}

			if (toChecked) {
				mSelectedBoardIdList.Add (boardId);
			} else {
				mSelectedBoardIdList.Remove (boardId);
			}
			cell.UpdateChecked (toChecked);
		}

		void UpdateCell (BattleBoardCell cell)
		{
			// Draws the cell from the board at its index and whether that board is in the
			// selection.
			var boardId = mAllBoardIdList [cell.Index];
			var existsChecked = Checked (boardId);

			cell.Update (boardId, existsChecked);
		}

		void UpdateGridView ()
		{
			if (mGridView_mc != null) {
				mGridView_mc.UpdateCellCount (mAllBoardIdList.Count);
			}
		}

		bool Checked (string boardId)
		{
			return mSelectedBoardIdList.Contains (boardId);
		}

		bool ExistSelectedBoard ()
		{
			return mSelectedBoardIdList.Count > 0;
		}

		void ShowMaxErrorAlert ()
		{
			Alert.Create (CameraHelper.AlertLayer, "盤面指定錯誤", "最多只能指定" + mMaxSelectableCount + "個盤面。", null, "關閉", "sfx_sys005");
		}

		void ShowEmptyAlert ()
		{
			Alert.Create (CameraHelper.AlertLayer, "盤面指定錯誤", "最少需要指定一個盤面。", null, "關閉", "sfx_sys005");
		}

		void ClearSelectedBoards ()
		{
			// Empties the selection, then refreshes the grid through UpdateCellCount with the
			// unchanged board total.
			mSelectedBoardIdList.Clear ();
			UpdateGridView ();
		}
	}
}
