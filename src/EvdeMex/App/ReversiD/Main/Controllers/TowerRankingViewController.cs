/*
 * Shows a tower season's ranking as a scrolling list under the status bar. Appear locks the main
 * scene and runs an appear task: it fetches the ranking for the given season, waits until the
 * success callback stores it, then unlocks and builds the status bar and the list. The list view
 * calls back into CreateRankingCell and UpdateRankingCell, which read rows by index from the
 * fetched list. Disappear removes the list view but keeps the fetched data in its field, so a
 * later Appear skips the request and rebuilds from it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class TowerRankingViewController : AbstractRankingViewController
    {
        private string mTowerSeason;
        /// <summary>
        /// Null until the API success callback fills it. RetrieveRanking treats null as "not
        /// fetched yet" and polls it to learn when the response has arrived.
        /// </summary>
        private TowerRankingListModel mRankingList = null;
        private ListView<RankingTowerCell> mRankingList_mc;

        public TowerRankingViewController(DisplayObjectContainer container, string towerSeason) : base(container)
        {
            Title = "戰友狀況";
            mTowerSeason = towerSeason;
        }

        /// <summary>
        /// Spans from the status bar's bottom edge (its y plus BaseHeight) down to the tab bar, so
        /// it can only be read after AddStatusBar has created mStatusBar_mc.
        /// </summary>
        public Rect RankingRect
        {
            get
            {
                return LayoutUtils.CalculateContentRect(
                    mStatusBar_mc.y + mStatusBar_mc.BaseHeight, LayoutUtils.TAB_BAR_H
                );
            }
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.PURPLE;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.EVENT;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
            RemoveRankingView();
        }

        protected override void AddRankingView()
        {
            // Removing first keeps a repeated call from stacking a second list over the first one.
            RemoveRankingView();
            mStatusBar_mc.SetRanking(mRankingList.MyRanking);
            mRankingList_mc = new ListView<RankingTowerCell>(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextEmptyRanking"), CreateRankingCell, UpdateRankingCell);
            mRankingList_mc.UpdateTableRect(RankingRect, 0f, 35f, 30f, 0f);
            // One cell per ranking result; UpdateRankingCell maps each cell's Index back into
            // mRankingList.
            mRankingList_mc.UpdateCellCount(mRankingList.ResultCount);
            mRankingList_mc.MaskEnabled = true;
            // Index 0 places the list behind every other child of the view, such as the status
            // bar.
            mView_mc.addChildAt(mRankingList_mc, 0);
        }

        protected override void RemoveRankingView()
        {
            if (mRankingList_mc != null) {
                mRankingList_mc.Destroy();
                mView_mc.removeChild(mRankingList_mc);
                mRankingList_mc = null;
            }
        }

        private void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            RunAppearTask(
                RetrieveRanking(mTowerSeason),
                Routine.Func(delegate {
                    MainScene.Instance.Unlock();
                    AddViews();
                })
            );
        }

        private IEnumerator RetrieveRanking(string towerSeason)
        {
            if (mRankingList == null) {
                TowerRankingAPI api = new TowerRankingAPI(UserManager.Instance.Session);
                api.RegisterCallback(
                    delegate(AppAPI sender, TowerRankingListModel rankingList) {
                        mRankingList = rankingList;
                    },
                    delegate(AppAPI sender, APIError apiError) {
                        OnAPIError(apiError);
                    }
                );
                api.Send(towerSeason);

                // Yields one frame at a time until the success callback has stored the list. The
                // appear task's unlock-and-AddViews step comes after this one.
                while (mRankingList == null) {
                    yield return null;
                }
            }
        }

        private void AddViews()
        {
            AddStatusBar();
            AddRankingView();
        }

        private RankingTowerCell CreateRankingCell()
        {
            // Tapping a row opens the detail of that row user's leader card, passed as a mutable
            // copy.
            RankingTowerCell cell = new RankingTowerCell(delegate(ITableCell sender) {
                MutableCardModel card = mRankingList[sender.Index].User.LeaderCard.CopyAsMutableCardModel();
                PresentOthersCardDetail(card);
            });
            return cell;
        }

        private void UpdateRankingCell(RankingTowerCell cell)
        {
            TowerRankingModel model = mRankingList[cell.Index];
            // A row is drawn as the current user's own when its user id equals the logged-in
            // user's id.
            bool isMe = (model.User.UserId == UserManager.Instance.User.UserId);
            cell.Update(isMe, model);
        }
    }
}
