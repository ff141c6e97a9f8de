/*
 * Lists quest areas through the battle list base class, with a bonus plate in the navigation bar
 * that pushes the list down. On appear it waits briefly and fetches quest data through a cache,
 * but only if no model is loaded yet. CompleteAppearTask then either jumps to a requested battle's
 * stage selection or builds the list. Cells are quest cells, and the first one can show a Lilia
 * icon in place of its flag. A failed fetch shows an alert that pops this controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using pumpkin.events;
using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Alerts;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
  public class QuestListViewController : AbstractBattleListViewController
  {
    // Data
    QuestModel mQuestModel;

    public QuestListViewController(DisplayObjectContainer container) : base(container)
    {
      Content = Content.QUEST_AREA;
      Title = "任務";
      mCellHeightOffset = -25;
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
    {
      base.Appear(animated, destinationContent, navigationOptions);

      StartAppearTask();
    }

    public override void Disappear(bool animated)
    {
      base.Disappear(animated);
    }

    public override void Destroy()
    {
      base.Destroy();
    }

    public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
    {
      return NavigationBarTitleIcon.QUEST;
    }

    protected override bool IsPvP
    {
      get {
        return false;
      }
    }

    protected override Rect GetListViewContentRect()
    {
      var contentRect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
      // Example: a plate with BaseHeight 40 moves the list's y down by 40 and shortens its height
      // by 40.
      if (mBonusPlateView_mc != null) {
        contentRect.y += mBonusPlateView_mc.BaseHeight;
        contentRect.height -= mBonusPlateView_mc.BaseHeight;
      }
      return contentRect;
    }

    protected override void CompleteAppearTask()
    {
      base.CompleteAppearTask();

      var navigationOptions = new NavigationOptions();
      // When the options report a first clear of the quest area, the battle id is dropped so the
      // list is shown instead of a jump.
      navigationOptions.BattleId = CurrentNavigationOptions.IsQuestAreaFirstCleared() ? null : CurrentNavigationOptions.BattleId;
      if (navigationOptions.BattleId != null) {
        NavigateBattleDetailIfPossible(navigationOptions.BattleId, navigationOptions);
      } else {
        AddViews();
      }
    }

    protected override void AddViews()
    {
      // The model is refreshed before the bonus list is read for the navigation bar plate.
      mQuestModel.UpdateAll();
      AddBonusPlateToNavigationBar(mQuestModel.CurrentBonusList);
      base.AddViews();

      ShowLiliaNavPanelIfRequired(LiliaStatusBit.QUEST, null);
    }

    protected override AppDisplayObjectContainer CreateListHeaderView()
    {
      return new AppDisplayObjectContainer();
    }

    protected override List<BattleAreaModel> GetActiveBattleAreaList()
    {
      mQuestModel.UpdateAll();
      return mQuestModel.DisplayAreaList;
    }

    protected override BattleAreaCell CreateCell()
    {
      return new BattleAreaQuestCell(SelectCell);
    }

    protected override void UpdateCell(BattleAreaCell cell)
    {
      base.UpdateCell(cell);

      // Only the cell at index 0 can show the Lilia icon, and only when the helper requires it.
      // The flag icon is hidden whenever the Lilia icon shows.
      cell.LiliaIconEnabled = (cell.Index == 0 && LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUEST));
      cell.SetFlagIconVisibility(cell.LiliaIconEnabled == false);
    }

    protected override void NavigateBattleDetail(BattleAreaModel battleArea, INavigationOptions navigationOptons = null)
    {
      PushSelectBattleStageViewController(battleArea, navigationOptons);
    }

    protected override float GetContentTopMargin()
    {
      const int ADJUST_PIXEL = 28;
      // The quest list sits 28 pixels higher than the base margin.
      return base.GetContentTopMargin() - ADJUST_PIXEL;
    }

    //--------------------------------------------------------------------------

    void StartAppearTask()
    {
      MainScene.Instance.Lock(true);

      RunAppearTask(new IEnumerator[] {
        Routine.Wait(0.1f),   // 戦績カード間の移動が見えるように
        RetrieveQuestData(),
        Routine.Func(CompleteAppearTask)
      });
    }

    IEnumerator RetrieveQuestData()
    {
      // If already loaded, do not load again.
      if (mQuestModel != null) {
        yield break;
      }

      // The cache is destroyed in both the success and the error callback once it has delivered.
      var apiCache = new QuestAPICache();
      apiCache.Retrieve((questModel) => {
        mQuestModel = questModel;

        apiCache.Destroy();
      }, (apiError) => {
        // On error the scene is unlocked and the alert pops this controller when closed.
        // mQuestModel stays null, so the loop below keeps yielding.
        MainScene.Instance.Unlock();
        AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, 
        (alert, index) => {
          NavigationController.PopViewController();
        }, "關閉");

        apiCache.Destroy();
      });

      while (mQuestModel == null) {
        yield return null;
      }
    }
  }
}
