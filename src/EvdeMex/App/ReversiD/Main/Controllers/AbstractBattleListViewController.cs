/*
 * Shows a scrolling list of battle areas, with an optional filter bar above it, for subclasses
 * that supply the list header, the source areas, the PvP flag and the detail navigation.
 * UpdateEventList fetches the areas, applies the filter and picks the background music, storing
 * the result in mActiveBattleList. AddViews then builds the filter bar and the list, whose cells
 * read that list by index, so the list must be refreshed before views are added. Disappear saves
 * the scroll offset and tears the views down, and the next AddListView restores it. While a list
 * exists, a timer rotates the messages in visible cells every 3 seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using pumpkin.display;

    using EvdeMex.App.ReversiD.Views;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Controllers;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Alerts;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Main.Views;

    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Main.Helpers;

    public abstract class AbstractBattleListViewController : AppViewController
    {
        protected MutableTopInfoModel mTopInfoModel;
        private FilterInfoList<BattleAreaModel> mFilterInfoList;
        protected float mCellHeightOffset;
        private SwipeNavigationDelegate mSwipeNavigationDelegate;
        /// <summary>
        /// Created once and reused: each AddListView restarts it and Disappear stops it.
        /// </summary>
        private TimmingSync mRotationCellMessageTask;
        private BoxHeader mFilter_mc;
        private AppDisplayObjectContainer mListHeader_mc;
        /// <summary>
        /// The filtered list the cells index into; UpdateEventList never leaves it null, but it
        /// stays null until that first runs.
        /// </summary>
        private List<BattleAreaModel> mActiveBattleList;
        private ListView<BattleAreaCell> mListView_mc;
        /// <summary>
        /// Starts at float.MaxValue until the first Disappear records the list's real offset; every
        /// AddListView assigns it back to ScrollY.
        /// </summary>
        private float mScrollHistroyY = float.MaxValue;

        protected abstract AppDisplayObjectContainer CreateListHeaderView();
        protected abstract List<BattleAreaModel> GetActiveBattleAreaList();
        protected abstract void NavigateBattleDetail(BattleAreaModel area, INavigationOptions navigationOptons = null);
        protected abstract bool IsPvP { get; }

        public AbstractBattleListViewController(DisplayObjectContainer container) : base(container)
        {
            // This runs inside the base constructor, so an override executes before the subclass
            // constructor body and cannot rely on fields that body sets.
            mFilterInfoList = this.CreateFilterInfoList();
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            this.SetSwipeNavigationDelegate();
        }

        public override void Disappear(bool animated)
        {
            this.DestroySwipeNavigationDelegate();
            this.StopRotationCellMessage();

            // Saved here, before RemoveListView destroys the list, so the next AddListView can
            // reopen at the same offset.
            if (mListView_mc != null)
            {
                mScrollHistroyY = mListView_mc.ScrollY;
            }

            this.RemoveFilterView();
            this.RemoveListView();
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

        public override bool PreferredNavigationBarShadowHidden()
        {
            // The shadow is hidden only when a filter bar will sit directly under the navigation
            // bar.
            return mFilterInfoList != null;
        }

        public virtual void LockViews(bool locked)
        {
            if (mListView_mc == null)
            {
                return;
            }
            if (locked)
            {
                mListView_mc.StopScroll();
            }
            mListView_mc.Lock(locked);
        }

        public virtual bool GetSwipeEnabled()
        {
            return true;
        }

        protected bool ExistListView()
        {
            return mListView_mc != null;
        }

        protected virtual FilterInfoList<BattleAreaModel> CreateFilterInfoList()
        {
            return null;
        }

        protected virtual float GetContentTopMargin()
        {
            // With a filter the margin is 20 + 78 = 98, leaving room for the filter bar; without
            // one it is 20.
            var filterTopMarign = this.mFilterInfoList == null ? 0.0f : 78f;
            return 20f + filterTopMarign;
        }

        protected virtual Rect GetListViewContentRect()
        {
            return LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
        }

        protected virtual void CompleteAppearTask()
        {
            MainScene.Instance.Unlock();
            // The list is refreshed here but not redrawn; views are built separately through
            // AddViews.
            this.ConnectPvP();
            this.UpdateEventList();
        }

        protected virtual void UpdateTimmingSync()
        {
            this.RotateCellMessages();
        }

        protected virtual void AddViews()
        {
            this.AddFilterView();
            this.AddListView();
            // Only controllers implementing ISwipableViewController get a delegate; for the rest
            // this step is skipped.
            if (mSwipeNavigationDelegate != null)
            {
                mSwipeNavigationDelegate.AppearBySwipe(this.CurrentNavigationOptions.SwipedGestureType);
            }
        }

        protected virtual BattleAreaCell CreateCell()
        {
            return new BattleAreaEventCell(new System.Action<ITableCell>(this.SelectCell));
        }

        protected virtual void UpdateCell(BattleAreaCell cell)
        {
            var currentBattleAreaModel = mActiveBattleList[cell.Index];
            cell.Update(currentBattleAreaModel);
            cell.LiliaIconEnabled = false;
        }

        protected void SelectCell(ITableCell cell)
        {
            this.NavigateBattleDetailIfPossible(mActiveBattleList[cell.Index].Id);
        }

        /// <summary>
        /// Scans every entry without stopping, so the last match wins. An entry matches by Id, by
        /// ColosseumShortId for colosseum entries, or through a nested area of a BattleWorldModel.
        /// If nothing matches, battleArea stays null and is passed to IsInSessionNow as is.
        /// </summary>
        protected void NavigateBattleDetailIfPossible(string battleId, INavigationOptions navigationOptons = null)
        {
            BattleAreaModel battleArea = null;
            this.mActiveBattleList.ForEach(delegate (BattleAreaModel e)
            {
                if (e.Id == battleId)
                {
                    battleArea = e;
                }
                else if (e.BattleType == BattleType.COLOSSEUM && e.ColosseumShortId == battleId)
                {
                    battleArea = e;
                }
                else if (e is BattleWorldModel)
                {
                    var inner = (e as BattleWorldModel).GetBattleArea(battleId);
                    if (inner != null)
                    {
                        battleArea = inner;
                    }
                }
            }
            );
            if (BattleAreaHelper.IsInSessionNow(battleArea))
            {
                this.NavigateBattleDetail(battleArea, navigationOptons);
            }
            else
            {
                // Name is null when no area matched the id.
                var name = battleArea == null ? null : battleArea.Name;

                // Quest areas get no alert, but still get the refresh and rebuild below.
                if (this.Content == Content.QUEST_AREA)
                {
                }
                else
                {
                    AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, name);
                }
                // The area is gone or out of session, so the list is reloaded and both views
                // rebuilt to drop it.
                this.UpdateEventList();
                this.AddViews();
            }
        }

        protected void PushSelectBattleStageViewController(BattleAreaModel battleArea, INavigationOptions navigationOptions = null)
        {
            var controller = new SelectBattleStageViewController(
                mContainer_mc,
                battleArea
            );
            this.NavigationController.PushViewController(controller, Content.UNKNOWN, navigationOptions);
        }

        protected void ScrollToIndex(int index)
        {
            if (index < 0)
            {
                return;
            }
            if (mListView_mc != null)
            {
                mListView_mc.ScrollToIndex(index, 0.8f);
            }
        }

        /// <summary>
        /// Returns the position of the first entry with this event type, or -1 for UNKNOWN, a list
        /// that was never loaded, or no match. For example, with types [A, B, B] and eventType B it
        /// returns 1; ScrollToIndex ignores the -1 cases.
        /// </summary>
        protected int GetEventBattleTypeIndex(BattleEventType eventType)
        {
            var index = 0;
            if (eventType == BattleEventType.UNKNOWN || mActiveBattleList == null)
            {
                return -1;
            }
            foreach (var battleArea in this.mActiveBattleList)
            {
                if (battleArea.EventType == eventType)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// An empty or null alert text lets entry through at once; otherwise the callback gets
        /// whether the user chose the positive option. battleArea and its RecommendEntryRule must
        /// not be null.
        /// </summary>
        protected void CheckEntryRule(BattleAreaModel battleArea, System.Action<bool> entryCallback)
        {
            if (string.IsNullOrEmpty(battleArea.RecommendEntryRule.RecommendRankAlert))
            {
                entryCallback(true);
            }
            else
            {
                var layer = CameraHelper.AlertLayer;
                AlertsFactory.CreateRecommendEntryRank(layer, battleArea.RecommendEntryRule.RecommendRankAlert,
                                                      (IAlert Alert, int index) =>
                {
                    entryCallback(Alert.IsSelectPositive);
                });
            }
        }

        // #region Filter

        private void AddFilterView()
        {
            if (mFilterInfoList == null)
            {
                return;
            }
            // Removing first keeps repeated AddViews calls from stacking filter bars.
            this.RemoveFilterView();
            mFilter_mc = new BoxHeader();
            mView_mc.addChild(mFilter_mc);
            // Placed one unit above the bottom of the profile header and navigation bar, so the
            // two overlap by 1.
            mFilter_mc.y = LayoutUtils.PROFILE_HEADER_H + LayoutUtils.NAV_BAR_H - 1;
            mFilter_mc.AddFilterButton(OnSelectFilter);
            mFilter_mc.UpdateFilterButton(mFilterInfoList.IsExistCheckedFilter());
        }

        private void RemoveFilterView()
        {
            if (mFilter_mc == null)
            {
                return;
            }
            mFilter_mc.Destroy();
            mView_mc.removeChild(mFilter_mc);
            mFilter_mc = null;
        }

        private void OnSelectFilter()
        {
            var layer = CameraHelper.ModalLayer;
            var filterViewController = new MultiFilterViewController(layer, mFilterInfoList);
            filterViewController.Appear(true);
            // When the modal closes, the list is rebuilt only if the filter state changed; the
            // modal is torn down either way.
            filterViewController.CompleteCallback = delegate()
            {
                if (filterViewController.IsUpdatedState())
                {
                    this.UpdateEventList();
                    this.AddViews();
                }
                filterViewController.Disappear(true);
                filterViewController.Destroy();
                filterViewController = null;
            };
        }

        // #region ListView

        private void AddListView()
        {
            // Each call replaces both the list and its header, so AddViews can run repeatedly.
            this.RemoveListView();

            mListHeader_mc = this.CreateListHeaderView();

            mListView_mc = new ListView<BattleAreaCell>(
                null,
                this.CreateCell,
                this.UpdateCell);
            mListView_mc.UpdateTableRect(
                this.GetListViewContentRect(),
                mCellHeightOffset,
                this.GetContentTopMargin(),
                30f
            );
            mListView_mc.AddScrollViewChild(mListHeader_mc);
            // Reads mActiveBattleList.Count, so UpdateEventList must have run first or this throws
            // on null.
            mListView_mc.UpdateCellCount(mActiveBattleList.Count);
            mListView_mc.ScrollBarHidden = true;
            mListView_mc.ScrollY = mScrollHistroyY;
            // Index 0 puts the list beneath every other child, including the filter bar added just
            // before.
            mView_mc.addChildAt(mListView_mc, 0);
            this.StartTimmingSync();
        }

        private void RemoveListView()
        {
            if (mListView_mc != null)
            {
                mListView_mc.Destroy();
                mView_mc.removeChild(mListView_mc);
                mListView_mc = null;
            }
            if (mListHeader_mc != null)
            {
                mListHeader_mc.Destroy();
                mListHeader_mc = null;
            }
        }

        // #region List

        private void UpdateEventList()
        {
            // A null result becomes an empty list, so the filter and the cell count never see
            // null.
            mActiveBattleList = this.GetActiveBattleAreaList();
            if (mActiveBattleList == null)
            {
                mActiveBattleList = new List<BattleAreaModel>();
            }
            if (mFilterInfoList != null)
            {
                mActiveBattleList = mFilterInfoList.Filter(mActiveBattleList);
            }
            // BGM
            if (this.IsPvP)
            {
                // For PvP the track comes from the filtered areas. The cup flag records whether it
                // equals the same id that the next branch replays on non-PvP screens while CupBgm
                // is set.
                var bgm = BattleAreaHelper.GetEventBGM(mActiveBattleList);
                if (mTopInfoModel != null)
                {
                    mTopInfoModel.ChangeCupBgm(bgm == "mus017");
                }
                AudioUtils.PlayBGM(bgm);
            }
            else if (mTopInfoModel != null && mTopInfoModel.CupBgm)
            {
                AudioUtils.PlayBGM("mus017");
            }
            else
            {
                var bgm = ApplicationUtils.GetHomeBGM();
                AudioUtils.PlayBGM(bgm);
            }
        }

        private void RotateCellMessages()
        {
            if (mListView_mc == null)
            {
                return;
            }
            // Only cells currently visible are advanced; offscreen cells are left as they are.
            mListView_mc.VisibleCells.ForEach(delegate (BattleAreaCell cell)
            {
                cell.AnimateNextMessageIfExists();
            });
        }

        private void StartTimmingSync()
        {
            if (mRotationCellMessageTask == null)
            {
                mRotationCellMessageTask = new TimmingSync();
            }
            // Every 3 seconds this calls UpdateTimmingSync, which subclasses may override to do
            // more than rotate messages.
            this.mRotationCellMessageTask.Start(3f, this.UpdateTimmingSync);
        }

        private void StopRotationCellMessage()
        {
            if (mRotationCellMessageTask != null)
            {
                // Stops ticking but keeps the instance for the next StartTimmingSync.
                mRotationCellMessageTask.Stop();
            }
        }

        // #region ISwipableViewController

        private void SetSwipeNavigationDelegate()
        {
            // Guards against making a second delegate when Appear runs again without a Disappear
            // in between.
            if (mSwipeNavigationDelegate != null)
            {
                return;
            }
            var swipable = this as ISwipableViewController;
            if (swipable != null)
            {
                mSwipeNavigationDelegate = new SwipeNavigationDelegate(this.NavigationController, swipable);
            }
        }

        private void DestroySwipeNavigationDelegate()
        {
            if (mSwipeNavigationDelegate != null)
            {
                mSwipeNavigationDelegate.Destroy();
                mSwipeNavigationDelegate = null;
            }
        }
    }
}
