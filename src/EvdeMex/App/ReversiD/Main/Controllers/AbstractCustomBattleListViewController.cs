/*
 * Base for screens that show custom battles as a scrolling list of CustomBattleCell rows. A
 * subclass supplies the row count, the area model for each index and the tap handler through the
 * abstract methods. The ListView calls CreateCell and UpdateCell, which route taps and data by
 * cell.Index. AddListView builds a fresh list, and RemoveListView tears it down on Disappear while
 * keeping the scroll offset in mScrollHistory, so a rebuilt list reopens at the same position.
 */
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public abstract class AbstractCustomBattleListViewController : AppViewController
	{
		/// <summary>
		/// Null until a list has been removed once; after that it holds the last ScrollY, which
		/// AddListView reapplies.
		/// </summary>
		private float? mScrollHistory;
		private ListView<CustomBattleCell> mListView_mc;

		public AbstractCustomBattleListViewController(DisplayObjectContainer container)
			: base(container)
		{
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}

		public override void Disappear(bool animated)
		{
			StopAppearTask();
			RemoveListView();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.CUSTOM_BATTLE;
		}

		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			return NavigationBarStyle.THICK_ORANGE;
		}

		public override bool ProfileHeaderHidden()
		{
			return false;
		}

		protected virtual MovieClip GetEmptyLabel()
		{
			return null;
		}

		protected abstract int GetBattleTotalCount();

		protected abstract CustomBattleAreaModel GetBattleAreaAt(int index);

		protected abstract void OnSelectCell(int index);

		protected void AddListView()
		{
			// Removing the old list first also saves its scroll offset for the restore at the end
			// of this method.
			RemoveListView();
			mListView_mc = new ListView<CustomBattleCell>(GetEmptyLabel(), CreateCell, UpdateCell);
			mListView_mc.UpdateTableRect(LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR, 0, 30, 30, 0);
			// The count is read once here, and nothing in this class updates it later, so new data
			// needs another AddListView call.
			mListView_mc.UpdateCellCount(GetBattleTotalCount());
			mListView_mc.ScrollBarHidden = true;
			mView_mc.addChild(mListView_mc);

			if (mScrollHistory.HasValue)
			{
				mListView_mc.ScrollY = mScrollHistory.Value;
			}
		}

		/// <summary>
		/// Stops any running appear task and releases the MainScene lock, then shows an API error
		/// alert; when isPop is true, closing the alert pops this controller.
		/// </summary>
		protected void OnAPIError(APIError apiError, bool isPop = true)
		{
			StopAppearTask();
			MainScene.Instance.Unlock();
			AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate (IAlert alert, int index)
			{
				if (isPop)
				{
					NavigationController.PopViewController();
				}
			}, "關閉");
		}

		private void RemoveListView()
		{
			if (mListView_mc != null)
			{
				// The offset is saved before Destroy so the next AddListView can restore it.
				mScrollHistory = mListView_mc.ScrollY;
				mListView_mc.Destroy();
				mView_mc.removeChild(mListView_mc);
				mListView_mc = null;
			}
		}

		private CustomBattleCell CreateCell()
		{
			CustomBattleCell cell = new CustomBattleCell();
			// The closure reads cell.Index when the tap happens, not when the cell is created, so
			// the handler gets whatever row the cell holds at that moment.
			UIShiftDownButton.Create(cell.Asset, delegate (UIButton sender)
			{
				OnSelectCell(cell.Index);
			});
			return cell;
		}

		private void UpdateCell(CustomBattleCell cell)
		{
			// Each fill passes the current API clock time, so anything time-based in the row is
			// worked out when the row is filled.
			cell.Update(APIClock.Instance.Now, GetBattleAreaAt(cell.Index), true);
		}
	}
}
