/*
 * Shows the stages of one battle area as a scrolling list and starts the entry checks when a stage
 * is tapped. On appear it locks the scene, plays any event audio, waits one fixed step, and then
 * unlocks, refreshes the area model, registers a clock tick and builds the list. Disappear removes
 * the tick again. Each visible row is filled from the area's stage model and the user's current
 * stamina. A tap runs the session, entry rule and stamina checks before the deck selection screen
 * is pushed.
 */
using System;
using UnityEngine;
using DG.Tweening;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SelectBattleStageViewController : AbstractBattleDetailViewController
    {
        private ListView<BattleStageCell> mListView_mc;

        public SelectBattleStageViewController(DisplayObjectContainer container, BattleAreaModel area) : base(container, Content.BATTLE_STAGE_LIST, area)
        {
            Title = "關卡選擇";
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            // The tick is registered on every appear, so it is dropped here to keep OnTick from
            // running while the screen is hidden.
            APIClock.Instance.UnregisterTickEvent(OnTick);
            base.Disappear(animated);
        }

        protected override void AddViews()
        {
            base.AddViews();

            AddStageListView();
        }

        protected override void RemoveViews()
        {
            base.RemoveViews();

            RemoveStageListView();
        }

        /* Task Helper */

        private void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            
            // The steps run in order, so the list is built only after the area model is refreshed
            // and rows read the updated stamina costs.
            RunAppearTask
            (
              PlayEventAudioIfRequired()
            , Routine.Wait(Time.fixedDeltaTime)
            , Routine.Func(() =>
            {
                MainScene.Instance.Unlock();
                UpdateBattleAreaModel();
                APIClock.Instance.RegisterTickEvent(OnTick);
                AddViews();
            })
            );
        }

        /* View Helper */

        private void AddStageListView()
        {
            // Clearing first lets AddViews run again without stacking a second list on the view.
            RemoveStageListView();

            mListView_mc = new ListView<BattleStageCell>(null, CreateStageCell, UpdateStageCell);

            mView_mc.addChild(mListView_mc);

            Rect tableRect = LayoutUtils.CalculateContentRect(GetHeaderBannerBottom(), LayoutUtils.TAB_BAR_H);
            mListView_mc.UpdateTableRect(tableRect, 10, 30, 30);
            // There is one row per stage, and rows are filled through UpdateStageCell as they come
            // into view.
            mListView_mc.UpdateCellCount(mArea.StageCount);
            mListView_mc.ScrollBarHidden = true;
        }

        private void RemoveStageListView()
        {
            if (mListView_mc != null)
            {
                mListView_mc.Destroy();
                mView_mc.removeChild(mListView_mc);
                mListView_mc = null;
            }
        }

        private BattleStageCell CreateStageCell()
        {
            // The tap callback reads sender.Index at tap time, so a reused cell selects the row it
            // currently shows.
            BattleStageCell cell = new BattleStageCell(mArea.IsQuest, (ITableCell sender) =>
            {
                SelectStage(sender.Index);
            });

            if (!string.IsNullOrEmpty(mArea.StageSelectClick))
            {
                cell.SeClickEnabled = mArea.StageSelectClick;
            }

            return cell;
        }

        private void UpdateStageCell(BattleStageCell cell)
        {
            int index = cell.Index;
            BattleStageModel model = mArea.GetStageAt(index);
            int stageStaminaNow = BattleAreaHelper.GetStageStaminaNow(mArea, index);
            // A cost above current stamina marks the row as short. For example, stamina 8 against
            // a cost of 10 gives true, while 10 against 10 gives false.
            bool staminaShortage = UserManager.Instance.User.CurrentStamina < stageStaminaNow;

            cell.Update(staminaShortage, stageStaminaNow, mArea, model);

            if (mArea.IsQuest)
            {
                // In quest areas only the first row can show this icon, and only when the helper
                // reports that it is needed.
                cell.LiliaIconEnabled = cell.Index == 0 && LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUEST);
            }
            else
            {
                cell.LiliaIconEnabled = false;
            }

            // The flag icon and the other icon never show together: the flag shows whenever the
            // other icon is off.
            cell.SetFlagIconVisibility(!cell.LiliaIconEnabled);

        }

        private void UpdateVisibleCells()
        {
            if (mListView_mc != null)
            {
                // Only rows on screen are refreshed; other rows get fresh values when they are
                // next filled.
                mListView_mc.GetVisibleCells().ForEach(UpdateStageCell);
            }
        }

        /* Action Helper */

        private void SelectStage(int selectedIndex)
        {
            CheckCanPlayBattle(selectedIndex);
        }

        private void CheckCanPlayBattle(int selectedStageIndex)
        {
            if (!ValidateInSession())
            {
                return;
            }

            // The stage and its stamina cost are read again inside the callback, after the entry
            // check answers. A rejected entry simply ends the flow.
            CheckEntryRule
            (
                mArea.GetStageAt(selectedStageIndex)
            , (bool isEntry) =>
            {
                if (!isEntry)
                {
                    return;
                }


                BattleStageModel selectedStage = mArea.GetStageAt(selectedStageIndex);
                int stageStaminaNow = BattleAreaHelper.GetStageStaminaNow(mArea, selectedStageIndex);

                CheckCanPlayBattle
                (
                  stageStaminaNow
                , (BattleDisableReason newReason) =>
                {
                    // NONE pushes deck selection for the tapped stage with the area's bonuses; any
                    // other reason calls ConnectPvP.
                    if (newReason == BattleDisableReason.NONE)
                    {
                        PushSelectDeckViewController(mArea, selectedStage, mArea.BonusList);
                    }
                    else
                    {
                        ConnectPvP();
                    }
                });
            });
        }

        /* Delegate */

        private void OnTick(object sender, APIClockEventArgs args)
        {
            // Once no half-stamina bonus is active, the tick unregisters itself and refreshes the
            // visible rows once, so their shown stamina costs are recomputed.
            bool existHalfStaminaBonusNow = BattleAreaHelper.ExistHalfStaminaBonusNow(mArea.BonusList);
            if (existHalfStaminaBonusNow == false)
            {
                APIClock.Instance.UnregisterTickEvent(OnTick);
                UpdateVisibleCells();
            }
        }
    }
}
