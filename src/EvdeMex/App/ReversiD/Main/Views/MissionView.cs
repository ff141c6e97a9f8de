/*
 * Builds the mission screen: a four-tab bar, a scrolling table of missions for the selected tab,
 * and a close button. Select(index) looks up the mission type for the tab, refreshes every tab's
 * badge and new mark, and reloads the table from that type's displayable missions. The table pulls
 * its rows through delegates that read mMissions, and Reload rebuilds mMissions, so cell indexes
 * always refer to the last reload. A tab tap only reports the old and new index to the owner. The
 * shown missions change only when Select is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// ミッション画面: one tab a mission type (the tab's index is the type), the selected type's
	/// missions in a scrolling table, and the close button. A tap on a tab reports the tab left and
	/// the tab chosen; a mission's cell reports the mission, its reward card or its change button.
	/// </summary>
	public class MissionView : AppDisplayObjectContainer
	{
		/// <summary>
		/// Number of tabs. UpdateBadges walks exactly this many indexes through
		/// MissionHelper.GetMissionTypeByIndex.
		/// </summary>
		private const int TAB_COUNT = 4;

		private MutableMissionTypeListModel mMissionTypeList;
		private Action<int, int> mSelectTabCallback;
		private Action mCloseCallback;
		private Action<IMission> mSelectMissionCallback;
		private Action<ImmutableCardModel> mSelectCardCallback;
		private Action<IMission> mChangeMissionCallback;

		private float mResizedScale;
		private TabView mTab_mc;
		private TableView mTableView_mc;
		private Rect mRectPerCell;
		private ModalCloseButton mClose_btn;
		/// <summary>
		/// A copy of the current type's missions taken in Reload. Cell taps index into this list.
		/// </summary>
		private List<IMission> mMissions = new List<IMission>();
		private MutableMissionTypeModel mCurrentType;

		public MissionView(MutableMissionTypeListModel missionTypeList,
			Action<int, int> selectTabCallback,
			Action closeCallback,
			Action<IMission> selectMissionCallback,
			Action<ImmutableCardModel> selectCardCallback,
			Action<IMission> changeMissionCallback)
		{
			mMissionTypeList = missionTypeList;
			mSelectTabCallback = selectTabCallback;
			mCloseCallback = closeCallback;
			mSelectMissionCallback = selectMissionCallback;
			mSelectCardCallback = selectCardCallback;
			mChangeMissionCallback = changeMissionCallback;
			// One scale is applied to the asset, the cells and the cell rect, so all three stay in
			// proportion.
			mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;

			AddChildren();
			Layout();
		}

		/// <summary>
		/// The tab shown (its mission type's index).
		/// </summary>
		public int SelectedIndex
		{
			get { return mTab_mc.SelectedIndex; }
		}

		public override void Destroy()
		{
			RemoveTableView();
			mTab_mc.Destroy();
			mClose_btn.Destroy();
			mSelectTabCallback = null;
			mCloseCallback = null;
			mSelectMissionCallback = null;
			mSelectCardCallback = null;
			mChangeMissionCallback = null;
			base.Destroy();
		}

		/// <summary>
		/// Shows the missions of the tab at index.
		/// </summary>
		public void Select(int index)
		{
			mTab_mc.Update(index);
			// A type the list does not contain gives null, and Reload then shows an empty table.
			mCurrentType = mMissionTypeList.GetMissionType(MissionHelper.GetMissionTypeByIndex(index));
			UpdateBadges();
			Reload(true);
		}

		/// <summary>
		/// Shows the current tab's missions again (after their states changed).
		/// </summary>
		public void Reload(bool scrollToTop)
		{
			// The list is copied, so later changes to the model do not shift cell indexes until
			// the next Reload.
			mMissions = mCurrentType == null || mCurrentType.AvailableDisplayMissions == null
				? new List<IMission>()
				: new List<IMission>(mCurrentType.AvailableDisplayMissions);
			UpdateBadges();

			// The offset is read before the content size changes. When scrollToTop is false it is
			// restored after the reload, keeping the user's place.
			float scrollY = mTableView_mc.ScrollY;
			Vector2 contentSize = mTableView_mc.ContentSize;
			// The content height is the count times the scaled cell height. For example, 6
			// missions at 200 * 0.8 = 160 each give 960.
			contentSize.y = mMissions.Count * mRectPerCell.height;
			mTableView_mc.ContentSize = contentSize;
			mTableView_mc.ReloadVisibleCells();
			if (!scrollToTop)
			{
				mTableView_mc.ScrollY = scrollY;
			}
		}

		private void UpdateBadges()
		{
			for (int i = 0; i < TAB_COUNT; i++)
			{
				var type = mMissionTypeList.GetMissionType(MissionHelper.GetMissionTypeByIndex(i));
				// A tab with no mission type shows a badge of 0 and no new mark.
				mTab_mc.UpdateBadgeNumberAt(i, type == null ? 0 : type.Badge);
				mTab_mc.UpdateNewAt(i, type != null && type.IsNew());
			}
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MISSION, "MissionView"));
			Scale(mAsset_mc, mResizedScale);

			mTab_mc = new TabView(AsMovieClip(mAsset_mc, "tab_mc"), TAB_COUNT, (sender, index) =>
			{
				// The index is read before the owner's callback runs, so it is the tab that was
				// shown when the tap came in.
				int before = mTab_mc.SelectedIndex;
				if (mSelectTabCallback != null)
				{
					mSelectTabCallback(before, index);
				}
			});
			mAsset_mc.addChild(mTab_mc);

			mClose_btn = new ModalCloseButton(() =>
			{
				if (mCloseCallback != null)
				{
					mCloseCallback();
				}
			});
			addChild(mClose_btn);

			AddTableView();
		}

		private void AddTableView()
		{
			// The tab's PSD coordinates are multiplied by the asset scale, which gives the table's
			// top in stage units.
			float top = (mTab_mc.y + TabView.PSD_HEIGHT) * mResizedScale;
			Rect contentRect = LayoutUtils.CalculateContentRect(top, LayoutUtils.FOOTER_CLOSE_H);
			// Rect is a value type, so the scaling below does not change MissionCell.CELL_RECT.
			mRectPerCell = MissionCell.CELL_RECT;
			mRectPerCell.width *= mResizedScale;
			mRectPerCell.height *= mResizedScale;
			// Centres each cell horizontally in the content width.
			mRectPerCell.x = (contentRect.width - mRectPerCell.width) * 0.5f;

			mTableView_mc = new TableView(contentRect.width, contentRect.height, 0, 0, 0);
			mTableView_mc.x = contentRect.x;
			mTableView_mc.y = contentRect.y;
			// The delegates read mMissions every time they are called, so replacing the list in
			// Reload is enough for the table to see new rows.
			mTableView_mc.DelegateNumOfCells = () => mMissions.Count;
			mTableView_mc.DelegateCellRect = index => new Rect(mRectPerCell.x, index * mRectPerCell.height, mRectPerCell.width, mRectPerCell.height);
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			// The table goes on this view rather than on the scaled asset, so it is not scaled a
			// second time. RemoveTableView removes it from here as well.
			addChild(mTableView_mc);
		}

		private DisplayObject DelegateCreateCell(int index, DisplayObject reuseCell)
		{
			MissionCell cell = reuseCell as MissionCell;
			if (cell == null)
			{
				cell = new MissionCell(sender =>
				{
					if (mSelectMissionCallback != null)
					{
						// The mission is looked up by the cell's current Index at tap time,
						// because reused cells are given new indexes.
						mSelectMissionCallback(mMissions[sender.Index]);
					}
				}, sender =>
				{
					// The card callback fires only when the mission has a reward with a card.
					var reward = mMissions[sender.Index].Reward;
					if (reward != null && reward.Card != null && mSelectCardCallback != null)
					{
						mSelectCardCallback(reward.Card);
					}
				}, sender =>
				{
					if (mChangeMissionCallback != null)
					{
						mChangeMissionCallback(mMissions[sender.Index]);
					}
				});
				Scale(cell, mResizedScale);
			}
			cell.Index = index;
			var mission = mMissions[index];
			// A mission is changeable only when its type allows changes and ChangeableAt accepts
			// this mission's Id.
			bool changeable = mCurrentType != null && mCurrentType.Changeable && mCurrentType.ChangeableAt(mission.Id);
			// The clock is read twice, so the time passed and the one used for the session check
			// can differ slightly.
			cell.Update(APIClock.Instance.Now, mission.IsInSession(APIClock.Instance.Now), changeable, mission);
			return cell;
		}

		private void RemoveTableView()
		{
			if (mTableView_mc != null)
			{
				mTableView_mc.Destroy();
				removeChild(mTableView_mc);
				mTableView_mc = null;
			}
		}
	}
}
