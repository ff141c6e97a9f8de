/*
 * Shows the areas of one battle world as a scrolling list of cells under a header cell, and opens
 * the stage selection for a chosen area. On Appear it locks the main scene and runs a task that
 * plays the world's BGM if one is set. It then unlocks, refreshes the world model, builds the
 * header and list, and may open the area named in the navigation options by itself. Taps and that
 * automatic path both go through CheckCanPlayEvent, which checks the session, the lock flag and an
 * optional recommended-rank alert before pushing SelectBattleStageViewController. While the views
 * exist, a TimmingSync rotates the messages shown in the visible cells and the header.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using System;
    using System.Collections;
    using pumpkin.display;
    using UnityEngine;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Alerts;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.UIControls;
    using EvdeMex.App.ReversiD.Main.Views;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Main.Helpers;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;

    public class SelectBattleAreaViewController : AppViewController
    {
        /// <summary>
        /// Created by AddListView and destroyed by RemoveListView; it is null while the views are
        /// absent, which RotateCellMessages checks.
        /// </summary>
        ListView<BattleAreaGrandBattleCell> mListView_mc;

        BattleWorldModel mWorld;

        /// <summary>
        /// Created once and then reused: each AddViews restarts it, and Disappear stops it.
        /// </summary>
        TimmingSync mRotationCellMessageTask;

        public SelectBattleAreaViewController(DisplayObjectContainer container, BattleWorldModel world)
            : base(container)
        {
            Title = "關卡選擇";
            mWorld = world;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            // Views are removed before the timer is stopped; a tick that lands in between finds
            // null views and returns in RotateCellMessages.
            RemoveViews();
            StopTimmingSync();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.PURPLE;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.EVENT;
        }

        void StartAppearTask()
        {
            // The scene stays locked until the last step of the appear task, so no input reaches
            // the screen before the views exist.
            MainScene.Instance.Lock(true);
            RunAppearTask(
                PlayWorldAudioIfRequired(),
                Routine.Func(() => {
                    MainScene.Instance.Unlock();
                    // The model is refreshed before AddViews, so the header and the cell count
                    // read current data.
                    UpdateBattlWorldModel();
                    AddViews();
                    var battleArea = GetNavigationBattleArea();
                    CheckCanPlayEvent(battleArea);
                })
            );
        }

        void AddViews()
        {
            AddHeaderView();
            AddListView();

            StartTimmingSync();
        }
        void RemoveViews()
        {
            RemoveHeaderView();
            RemoveListView();
        }

        void UpdateBattlWorldModel()
        {
            mWorld.UpdateAll();
        }

        Rect GetContentRect()
        {
            return LayoutUtils.CalculateContentRect(
				NavigationController.NavigationBar.BaseHeight + LayoutUtils.PROFILE_HEADER_H,
                LayoutUtils.TAB_BAR_H
            );
        }

        BattleAreaWorldCell mHeaderCell_mc;

        void AddHeaderView()
        {
            // Removing first makes repeated calls replace the header cell instead of leaving the
            // old one attached.
            RemoveHeaderView();

            mHeaderCell_mc = new BattleAreaWorldCell(null);
            mHeaderCell_mc.Update(mWorld);
			mHeaderCell_mc.SetFlagIconVisibility(false);
			mHeaderCell_mc.SetNotificationIconVisibility(false);
			mHeaderCell_mc.SetDeckRuleLabelVisibility(false);

            NavigationController.NavigationBar.SetHeaderFrame(mHeaderCell_mc);
        }
        void RemoveHeaderView()
        {
            if (mHeaderCell_mc != null)
            {
				// The navigation bar is detached from the header before the cell is destroyed.
				NavigationController.NavigationBar.SetHeaderFrame(null);

                mHeaderCell_mc.Destroy();
                mHeaderCell_mc = null;
            }
        }

        void AddListView()
        {
            RemoveListView();

            mListView_mc = new ListView<BattleAreaGrandBattleCell>(
                null,
                CreateAreaCell,
                UpdateAreaCell
            );
            mView_mc.addChild(mListView_mc);
            var rect = GetContentRect();
			mListView_mc.UpdateTableRect(rect, 0 - 20.0f, 5f, 30f, 0);
			// Cells are indexed from 0 to MaxAreaCount - 1, and UpdateAreaCell uses that index on
			// BattleAreaList.
			mListView_mc.UpdateCellCount(mWorld.BattleAreaList.MaxAreaCount);
			mListView_mc.ScrollBarHidden = true;
        }
        void RemoveListView()
        {
            if (mListView_mc != null)
            {
                mListView_mc.Destroy();
                mView_mc.removeChild(mListView_mc);
                mListView_mc = null;
            }
        }

        BattleAreaGrandBattleCell CreateAreaCell()
        {
            // The index is read from the sender when the tap happens, not captured when the cell
            // is created.
            var cell = new BattleAreaGrandBattleCell(sender => {
                SelectArea(sender.Index);
            });
            return cell;
        }

        void UpdateAreaCell(BattleAreaGrandBattleCell cell)
        {
            var area = mWorld.BattleAreaList[cell.Index];
            cell.Update(area);

			cell.SetEntryRuleLabelVisibility(false);
        }

        void SelectArea(int selectIndex)
        {
            CheckCanPlayEvent(mWorld.BattleAreaList[selectIndex]);
        }

        IEnumerator PlayWorldAudioIfRequired()
        {
            // The coroutine yields nothing, so the appear task moves to its next step at once.
            if (!string.IsNullOrEmpty(mWorld.WorldPageBgm) )
            {
                AudioUtils.PlayBGM(mWorld.WorldPageBgm);
            }

            yield break;
        }

        bool ValidateInSession()
        {
			var inSession = BattleAreaHelper.IsInSessionNow(mWorld);
			if (!inSession)
			{
				// When the world is out of session, the deactivated-event alert is shown and the
				// caller stops.
				AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, mWorld.Name);
			}
			return inSession;
        }

		/// <summary>
		/// A null area, a world out of session, or a LOCKED area each end the call with no
		/// navigation.
		/// </summary>
		void CheckCanPlayEvent(BattleAreaModel area)
		{
			if (area == null) return;
			if (!ValidateInSession()) return;
			if (area.Flag == BattleFlag.LOCKED) return;

			// An empty alert text pushes the stage screen directly. Otherwise the push happens
			// only if the player picks the positive button in the recommended-rank alert.
			if (string.IsNullOrEmpty(area.RecommendEntryRule.RecommendRankAlert)) {
				PushSelectBattleStageViewController(area);
			}
			else {
				AlertsFactory.CreateRecommendEntryRank(
					CameraHelper.AlertLayer,
					area.RecommendEntryRule.RecommendRankAlert,
					(alert, index) => {
						if (alert.IsSelectPositive) {
							PushSelectBattleStageViewController(area);
						}
					}
				);
			}
		}

        void PushSelectBattleStageViewController(BattleAreaModel battleArea, INavigationOptions navigationOptions = null)
        {
            var viewController = new SelectBattleStageViewController(mContainer_mc, battleArea);
            NavigationController.PushViewController(viewController, Content.UNKNOWN, navigationOptions);
        }

        /// <summary>
        /// Picks the area to open automatically from the navigation options, or returns null so
        /// that nothing opens. Example: if BattleAreaJustBefore has the same Id, was not cleared
        /// then and is cleared now, the area is returned only when it is the world's
        /// LatestReleaseArea.
        /// </summary>
        BattleAreaModel GetNavigationBattleArea()
        {
            var areaId = CurrentNavigationOptions.BattleId;
            var area = mWorld.GetBattleArea(areaId);
            if (area == null) return null;

            var beforeArea = CurrentNavigationOptions.BattleAreaJustBefore;
            if (beforeArea == null) return area;

            // A previous area with a different Id does not block the automatic open.
            if (beforeArea.Id != areaId) return area;
            
            var skipCheck = !beforeArea.IsCleared && area.IsCleared;
            if (skipCheck)
            {
                if (area.Id != mWorld.LatestReleaseArea.Id)
                {
                    return null;
                }
            }

            return area;
        }

        void StartTimmingSync()
        {
            if (mRotationCellMessageTask == null)
            {
                mRotationCellMessageTask = new TimmingSync();
            }

            // Every tick calls RotateCellMessages.
            mRotationCellMessageTask.Start(3f, RotateCellMessages);
        }
        void StopTimmingSync()
        {
            if (mRotationCellMessageTask != null)
            {
                mRotationCellMessageTask.Stop();
            }
        }
        void RotateCellMessages()
        {
            if (mListView_mc == null || mHeaderCell_mc == null)
            {
                return;
            }

            mListView_mc.VisibleCells.ForEach(cell =>
            {
                cell.AnimateNextMessageIfExists();
            });
            mHeaderCell_mc.AnimateNextMessageIfExists();
        }
    }
}
