/*
 * Shows the detail page for one tower floor: a header with the floor's reward, a scrollable rule
 * table, and a footer for editing the tower deck or starting the battle. Appearing adds a
 * description button, loads the tower bundles, refreshes the area model and rebuilds all views.
 * The footer's start button is darkened, and the start check refuses to go on, under the same
 * three conditions. These are that the floor is cleared, that it is not the floor currently open
 * for challenge, or that the user's rank and class fail its entry rule. When all three checks
 * pass, the stamina check decides between pushing deck selection and calling ConnectPvP.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Interfaces;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class TowerDetailViewController : AbstractBattleDetailViewController
    {
        /// <summary>
        /// Index of the floor this page shows. It can differ from the floor currently open for
        /// challenge.
        /// </summary>
        private int mSelectedStageIndex;
        /// <summary>
        /// The same area passed to the base, kept with its tower type for the tower-only members.
        /// </summary>
        private TowerAreaModel mTowerArea;

        /// <summary>
        /// Content width divided by 1024. It scales the rule table content and the scroll margins.
        /// </summary>
        private float mResizedScale;
        private Rect mContentRect;

        private ScrollView mScrollView_mc;
        private AppDisplayObjectContainer mContent_mc;

        private StitchedFrameRuleTableView mRuleTable_mc;

        private BattleStartFooterView mFooter_mc;

        public TowerDetailViewController(DisplayObjectContainer container, TowerAreaModel area, int selectedIndex) : base(container, Content.TOWER_DETAIL, area)
        {
            Title = "活動詳細";

            mTowerArea = area;

            mSelectedStageIndex = selectedIndex;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            AddNavigationBarRightItemDescription(mTowerArea.DescriptionURL);

            StartAppearTask();
        }

        protected override BattleAreaHeaderView CreateHeaderView()
        {
            // Both callbacks read the stage again by index at tap time. The first shows the reward
            // card's detail, and the second pushes the list of friends on this floor.
            return new TowerStageHeaderView(mTowerArea.GetStageAt(mSelectedStageIndex), (TowerStageCell sender) =>
            {
                MutableCardModel card = mTowerArea.GetStageAt(mSelectedStageIndex).Reward.Card.CopyAsMutableCardModel();
                PresentOthersCardDetail(card, null);
            }
            , (TowerStageCell sender) =>
            {
                PushFriendListViewController();
            });
        }

        /* Action Helper */

        protected void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            RunAppearTask
            (
                LoadSwfBundles(LinkageSWF.TOWER, LinkageSWF.COMMON_SELECT_MENU)
            ,   Routine.Func(() =>
                {
                    UpdateBattleAreaModel();

                    MainScene.Instance.Unlock();

                    // Views are removed first because AddViews creates new footer and scroll view
                    // objects each time it runs.
                    RemoveViews();
                    AddViews();
                })
            );
        }

        protected override void AddViews()
        {
            base.AddViews();

            // The footer is added before the content rect is measured, since its height is
            // subtracted from it.
            AddFooter();

            mContentRect = GetContentRect();
            mContentRect.height -= mFooter_mc.BaseHeight;
            // For example, a content width of 768 gives a scale of 0.75, so the 30 unit margins in
            // AddScrollView become 22.5.
            mResizedScale = mContentRect.width / 1024f;

            AddScrollView();
        }

        protected override void RemoveViews()
        {
            // Teardown runs in roughly the reverse order of setup, with the base views removed
            // last.
            RemoveFooter();

            RemoveRuleTableView ();

            RemoveScrollView ();

            base.RemoveViews();
        }

        private void AddContent()
        {
            mContent_mc = new AppDisplayObjectContainer();

            AddRuleTableView();

            // The container is scaled after the rule table is added, so all the content is resized
            // as one.
            mContent_mc.scaleX = mContent_mc.scaleY = mResizedScale;
        }

        private void AddScrollView()
        {
            float w = LayoutUtils.STAGE_W;
            float h = mContentRect.height;
            float bottomMargin = 30 * mResizedScale;
            float marginY = 30 * mResizedScale;

            mScrollView_mc = new ScrollView(w, h, bottomMargin, marginY);

            // The content is built only after the scroll view exists, and its width is read after
            // scaling so it can be centred.
            AddContent();

            mScrollView_mc.AddItem(mContent_mc);

            // Half of the spare stage width goes on each side of the content.
            mContent_mc.x = (LayoutUtils.STAGE_W - mContent_mc.width) * 0.5f;

            Vector2 size = new Vector2(w, mContent_mc.height);
            mScrollView_mc.ContentSize = size;
            mScrollView_mc.ScrollBarHidden = true;

            // Inserting at index 0 places the scroll view beneath the other children of this view,
            // such as the footer.
            mView_mc.addChildAt(mScrollView_mc, 0);
            
            mScrollView_mc.x = 0;
            mScrollView_mc.y = mContentRect.y;
        }

        private void RemoveScrollView()
        {
            if(mContent_mc != null)
            {
                mContent_mc.Destroy ();
            }

            if(mScrollView_mc != null)
            {
                mScrollView_mc.Destroy ();
                mView_mc.removeChild (mScrollView_mc);
            }
        }

        private void AddRuleTableView()
        {
            mRuleTable_mc = new StitchedFrameRuleTableView();

            BattleStageModel stageModel = mArea.GetStageAt(mSelectedStageIndex);

            // Shows whether retry is allowed, the deck cost limit and this floor's deck cost cuts.
            mRuleTable_mc.Update(stageModel.IsRetryEnable, stageModel.DeckRule.DeckCost, stageModel.DeckCostCuts.ToList<IDeckCostCut>());

            mContent_mc.addChild(mRuleTable_mc);
        }

        private void RemoveRuleTableView()
        {
            if(mRuleTable_mc != null)
            {
                mRuleTable_mc.Destroy ();
                mRuleTable_mc = null;
            }
        }

        private void AddFooter()
        {
            int staminaUse = BattleAreaHelper.GetStageStaminaNow(mArea, mSelectedStageIndex);
            int waves = mArea.GetStageAt(mSelectedStageIndex).Waves;

            mFooter_mc = new BattleStartFooterView(DeckType.TOWER, () => {
                PresentModalEditDeck();
            }, () => {
                CheckCanPlayBattle();
            }, true);

            mFooter_mc.Update(staminaUse, waves);

            mView_mc.addChild(mFooter_mc);

            BattleStageModel selectedStage = mTowerArea.GetStageAt(mSelectedStageIndex);

            // ダークボタン切り替え
            if(selectedStage.IsClear || mTowerArea.CurrentFocusStageIndex != mSelectedStageIndex || !selectedStage.EntryRule.Validate(UserManager.Instance.User.Rank, UserManager.Instance.User.ClassMatch.LastHighestClassId)){
                // The dark button mirrors the first three refusals in CheckCanPlayBattle. It only
                // changes the look, and a tap still runs that check, which shows the matching
                // alert.
                mFooter_mc.ChangeDarkStartButton(true);
            }
        }

        private void RemoveFooter()
        {
            if (mFooter_mc != null)
            {
                mFooter_mc.Destroy();
                mView_mc.removeChild(mFooter_mc);

                mFooter_mc = null;
            }
        }

        /* Action Helper */

        private void CheckCanPlayBattle()
        {
            if (!ValidateInSession())
            {
                return;
            }

            BattleStageModel selectedStage = mArea.GetStageAt(mSelectedStageIndex);

            // クリア済みのステージ
            if(selectedStage.IsClear)
            {
                AlertsFactory.CreateTowerFloorCleard(CameraHelper.AlertLayer, null);
                return;
            }

            // 挑戦するステージと現在挑戦資格が有るステージが一致しない場合は挑戦できない
            if(mTowerArea.CurrentFocusStageIndex != mSelectedStageIndex){
                // The alert names the number of the floor the player may challenge next.
                AlertsFactory.CreateNextPossibleStage(CameraHelper.AlertLayer, mArea.GetStageAt(mTowerArea.CurrentFocusStageIndex).No, null); 
                return;
            }

            // プレイヤーのランクが足りているか
            bool rankCheck = selectedStage.EntryRule.Validate(UserManager.Instance.User.Rank, UserManager.Instance.User.ClassMatch.LastHighestClassId);
            if(!rankCheck){
                // The alert shows the lowest class that the entry rule needs.
                AlertsFactory.CreateLimitClassStage(CameraHelper.AlertLayer, selectedStage.EntryRule.NeedClassIdLower, null);
                return;
            }

            // スタミナ残量チェック
            int stageStaminaNow = BattleAreaHelper.GetStageStaminaNow(mArea, mSelectedStageIndex);

            CheckCanPlayBattle
            (
                stageStaminaNow
            , (BattleDisableReason newReason) =>
            {
                // NONE opens deck selection for this floor with the area's bonuses; any other
                // reason calls ConnectPvP.
                if (newReason == BattleDisableReason.NONE)
                {
                    PushSelectDeckViewController(mArea, selectedStage, mArea.BonusList);
                }
                else
                {
                    ConnectPvP();
                }
            });

        }

        protected void PresentModalEditDeck()
        {
            // Opens the tower deck editor modally; its completion callback does nothing.
            PresentEventDeckModalNavigationController(DeckType.TOWER, 0, PvPReadyType.UNKNOWN, mArea, true, false, (sender) =>
            {

            });
        }

        private void PushFriendListViewController()
        {
                // The friend list is scoped by the tower season and this floor's stage id.
                var viewController = new TowerFriendListViewController(mContainer_mc, mTowerArea.TowerSeason, mArea.GetStageAt(mSelectedStageIndex).Id);

                NavigationController.PushViewController(viewController);
        }
    }
}
