/*
 * Shows a tower event's stages as a vertically scrolling column of cells below a tower header.
 * Appear adds a description button, locks the scene and hands three steps to RunAppearTask:
 * fetching the tower detail when the area has no stages, loading the tower SWF bundle, and
 * StartDisplayTask. StartDisplayTask either jumps straight to the stage detail after a battle just
 * lost, or builds the views, scrolls to the focused stage, replays the clear animation of a stage
 * cleared just before, spreads the cells apart and focuses the current stage. Cells are stacked at
 * a fixed scaled height, and the scroll callback hides off-screen cells and fills each one when it
 * is first seen.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.tweener;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class TowerTopViewController : AbstractBattleDetailViewController
    {
        // -------------- Member --------------

        private VsCpuModel mVsCpuModel = null;
        /// <summary>
        /// Refers to the same area as the base class's mArea; RetrieveTowerDetail replaces both
        /// with the fetched detail so that they stay in step.
        /// </summary>
        private TowerAreaModel mTowerArea;

        // スクロール関連
        private ScrollView mScrollView_mc;
        private AppDisplayObjectContainer mContent_mc;
        /// <summary>
        /// Content width divided by 1024, applied to the content's scale and to the scroll paddings
        /// and offsets. For example, a width of 768 gives 0.75.
        /// </summary>
        private float mResizedScale;
        private Rect mContentRect;

        /// <summary>
        /// One cell per stage, in index order, so a list position equals that cell's Index.
        /// AddStageCellsToContent fills it and RemoveScrollView empties it.
        /// </summary>
        private List<TowerStageCell> mStageCellList = new List<TowerStageCell>();

        // -------------- Implemented --------------

        public TowerTopViewController(DisplayObjectContainer container, VsCpuModel vsCpuModel, TowerAreaModel area) : base(container, Content.TOWER_TOP, area)
        {
            this.Title = "活動詳細";
            mVsCpuModel = vsCpuModel;
            mTowerArea = area;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            AddNavigationBarRightItemDescription(mTowerArea.DescriptionURL);
            StartAppearTask();
        }
                
        protected void StartAppearTask()
        {
            // ロック処理
            MainScene.Instance.Lock(true);

            RunAppearTask(
                RetrieveTowerDetail(),
                LoadSwfBundles(LinkageSWF.TOWER),
                StartDisplayTask()
            );
        }

        protected override BattleAreaHeaderView CreateHeaderView()
        {
            return new BattleAreaTowerHeaderView(mTowerArea, delegate() { PushRankingViewController(); });
        }

        protected override void AddViews()
        {
            base.AddViews();
            BattleAreaTowerHeaderView headerView = mHeaderView_mc as BattleAreaTowerHeaderView;
            // The header shows the number of the stage that currently has focus.
            headerView.SetCurrentStageNo(mTowerArea.GetStageAt(mTowerArea.CurrentFocusStageIndex).No);

            mContentRect = GetContentRect();
            // This has to be set before AddScrollView, which reads both mResizedScale and
            // mContentRect.
            mResizedScale = mContentRect.width / 1024f;

            AddScrollView();
        }

        protected override void RemoveViews()
        {
            base.RemoveViews();
            RemoveScrollView();
        }

        private IEnumerator StartDisplayTask()
        {
            UpdateBattleAreaModel();
            // No views are built on this path, so the lock is released here before the focus
            // stage's detail is pushed.
            if (CurrentNavigationOptions.DidLoseTowerJustBefore(mTowerArea)) { // 敗北した次のアニメ用処理
                MainScene.Instance.Unlock();
                PushDetailViewController(mTowerArea.CurrentFocusStageIndex);
                yield break;
            }

            // ビューを皆表示
            AddViews();

			// ロック処理
            MainScene.Instance.Unlock();

            // A negative index means that no stage was cleared just before.
            int clearedIndex = CurrentNavigationOptions.GetClearIndexByTowerJustBefore(mTowerArea);
            bool cleared = clearedIndex >= 0;

            if (cleared) {
                // The cleared cell starts without its clear display so that the later animation
                // can reveal it.
                mStageCellList[clearedIndex].SetClearDisplay(false);
            }

            // 一度表示位置を初期化
            mScrollView_mc.ScrollY = float.MinValue;

            // 0.1秒間を空ける
            yield return new WaitForSeconds(0.1f);

            // スクロールアニメ中は待機する。
            bool waiting = true;
            float cellHeidht = mStageCellList[0].GetRect().height;
            // The cell height is measured on the unscaled cell, so it is multiplied by
            // mResizedScale. With a scale of 0.75 (padding 37.5), a height of 200 and a focus
            // index of 3, the target is 37.5 - 3*200*0.75 = -412.5. Index 0 is read here, so at
            // least one cell must exist.
            float toY = mScrollView_mc.PaddingTop - (mTowerArea.CurrentFocusStageIndex * cellHeidht * mResizedScale);
            mScrollView_mc.ScrollTo(toY, 0.4f, "easeInOutExpo").OnComplete(
                delegate () {
                    waiting = false;
                }
            );

            // Waits for the scroll tween's completion callback before any further animation
            // starts.
            while (waiting) {
                yield return null;
            }

            // 前回の結果がクリアだったら
            if (cleared) {

                yield return new WaitForSeconds(0.1f);

                waiting = true;
                TowerStageCell targetCell = mStageCellList[clearedIndex];
                targetCell.StartClearAnimation(
                    delegate() {
                        waiting = false;
                    }
                );
                while (waiting) {
                    yield return null;
                }
            }

            if (mTowerArea.IsAllStagesCleared) {
                // 全クリアしている場合は終了
                yield break;
            }

            // Opens gaps around the focus stage before its focus-in animation plays.
            waiting = true;
            MoveClearedCells(0.3f, delegate() {
                waiting = false;
            });
            while (waiting) {
                yield return null;
            }

            // 進行中ステージをフォーカスインさせる。
            mStageCellList[mTowerArea.CurrentFocusStageIndex].StartFocusInAnimation(0.3f);
        }

        /// <summary>
        /// 塔の詳細データをAPIから取得する。
        /// </summary>
        private IEnumerator RetrieveTowerDetail()
        {
            // An area that already carries stages needs no request.
            if (mArea.StageCount > 0) {
                yield break;
            }

            bool waiting = true;

            // API経由でステージ詳細データの取得
            TowerDetailAPI api = new TowerDetailAPI(UserManager.Instance.Session);
            // On success, the model is stored in both area fields and pushed into mVsCpuModel when
            // there is one.
            api.RegisterCallback(delegate (AppAPI sender, TowerAreaModel detailArea) {
                waiting = false;
                if (mVsCpuModel != null) {
                    mVsCpuModel.UpdateBattleArea(detailArea);
                }
                mArea = detailArea;
                mTowerArea = detailArea;
            }, delegate (AppAPI sender, APIError apiError) {
                // ロック解除処理
                MainScene.Instance.Unlock();

                // Closing the error alert pops this controller off the navigation stack.
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate (IAlert alert, int index) {
                    NavigationController.PopViewController();
                }, "關閉");
            });
            api.Send(mTowerArea.TowerSeason);

            while (waiting) {
                yield return null;
            }
        }

        /// <summary>
        /// The focus cell moves down by 30 and every later cell by 60, while earlier cells stay
        /// put. For example, with focus 2 of 5, cells 0 and 1 stay, cell 2 moves 30 and cells 3 and
        /// 4 move 60. OnComplete is attached to each moving cell's tween, so it can fire more than
        /// once. With fewer than two cells it is called once right away.
        /// </summary>
        private void MoveClearedCells(float time, System.Action OnComplete)
        {
            if (mStageCellList.Count <= 1) {
                OnComplete();
                return;
            }

            int OFFSET_Y = 30;
            mStageCellList.ForEach(
                delegate (TowerStageCell cell) {
                int offsetY = 0;

                if (cell.Index == mTowerArea.CurrentFocusStageIndex) {
                    offsetY = OFFSET_Y;
                } else if (cell.Index > mTowerArea.CurrentFocusStageIndex) {
                    offsetY = OFFSET_Y * 2;
                }

                if (offsetY > 0) {
                    cell.Move(cell, cell.x, cell.y + offsetY, time).OnComplete(
                        delegate() {
                            OnComplete();
                        }
                    );
                }
            });
        }

        private void AddContent()
        {
            mContent_mc = new AppDisplayObjectContainer();
            // Scaling the whole content container lets the cells keep their unscaled 1024-wide
            // layout.
            mContent_mc.scaleY = mContent_mc.scaleX = mResizedScale;

            AddStageCellsToContent();
        }

        private void AddStageCellsToContent()
        {
            float tmp_cellHeidht = 0f;
            // Builds MaxStageCount cells, not just the stages currently held. The three callbacks
            // handle a reward-card tap, a cell tap that opens the detail, and the friend-list
            // button.
            for (int i = 0; i < mTowerArea.MaxStageCount; i++) {
                TowerStageCell stageCell = new TowerStageCell(delegate(TowerStageCell sender) {
                    MutableCardModel mutableCard = mTowerArea.GetStageAt(sender.Index).Reward.Card.CopyAsMutableCardModel();
                    PresentOthersCardDetail(mutableCard);
                }, delegate(ITableCell sender) {
                    PushDetailViewController(sender.Index);
                }, delegate(TowerStageCell sender) {
                    PushFriendListViewController(sender.Index);
                });

                stageCell.Index = i;
                mContent_mc.addChild(stageCell);

                // The height is measured once on the first cell and reused, so cell i sits at i
                // times that height in unscaled content coordinates.
                if (tmp_cellHeidht == 0f) {
                    tmp_cellHeidht = stageCell.GetRect().height;
                }

                stageCell.y = (tmp_cellHeidht * i);

                mStageCellList.Add(stageCell);
            }
        }

        private void AddScrollView()
        {
            float CONTENT_W = LayoutUtils.STAGE_W;
            float CONTENT_H = GetContentRect().height;
            // The paddings scale with the content, so the 50-unit gaps keep their proportion at
            // any screen width.
            float paddingTop = 50.0f * mResizedScale;
            float paddingBottom = 50.0f * mResizedScale;
            mScrollView_mc = new ScrollView(CONTENT_W, CONTENT_H, paddingTop, paddingBottom);

            AddContent();
            mScrollView_mc.AddItem(mContent_mc);

            // 横中央に配置
            mContent_mc.x = (LayoutUtils.STAGE_W - mContent_mc.width) * 0.5f;
            Vector2 contentSize = new Vector2(CONTENT_W, mContent_mc.height);
            mScrollView_mc.ContentSize = contentSize;
            mScrollView_mc.ScrollBarHidden = true;

			mScrollView_mc.ScrollCallback = delegate(float scrollY)
            {
                foreach (TowerStageCell cell in mStageCellList)
                {
                    // The cell's top-left corner is converted to stage coordinates. A cell is
                    // visible only while that top edge lies strictly between 0 and STAGE_H, so a
                    // cell whose top has scrolled above the screen is hidden.
                    Vector2 globalPos = cell.parent.localToGlobal(new Vector2(cell.x, cell.y));
                    cell.visible = (globalPos.y > 0 && globalPos.y < LayoutUtils.STAGE_H);

                    // Each cell is filled with its stage data only on first becoming visible;
                    // after that, its Updated flag prevents refilling.
                    if (!cell.Updated && cell.visible)
					{
						cell.Update(mTowerArea.GetStageAt(cell.Index));
					}
                }
            };

            mView_mc.addChildAt(mScrollView_mc, 0);
            mScrollView_mc.x = 0f;
            mScrollView_mc.y = mContentRect.y;
        }

        private void RemoveScrollView()
        {
            if (mContent_mc != null) {
                mContent_mc.Destroy();
            }
            mStageCellList.ForEach(delegate(TowerStageCell cell) {
                cell.Destroy();
            });
            // Clearing keeps a rebuilt list from mixing stale cells with new ones and breaking the
            // index-equals-position rule.
            mStageCellList.Clear();

            if (mScrollView_mc != null) {
                mScrollView_mc.Destroy();
                mView_mc.removeChild(mScrollView_mc);
            }
        }

        private void PushDetailViewController(int selectedIndex)
        {
            TowerDetailViewController controller = new TowerDetailViewController(mContainer_mc, mTowerArea, selectedIndex);
            NavigationController.PushViewController(controller);
        }

        private void PushRankingViewController()
        {
            TowerRankingViewController controller = new TowerRankingViewController(mContainer_mc, mTowerArea.TowerSeason);
            NavigationController.PushViewController(controller);
        }

        private void PushFriendListViewController(int index)
        {
            TowerFriendListViewController controller = new TowerFriendListViewController(mContainer_mc, mTowerArea.TowerSeason, mTowerArea.GetStageAt(index).Id);
            NavigationController.PushViewController(controller);
        }
    }
}
