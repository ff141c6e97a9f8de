/*
 * Shows the totalization-term screen for one battle area. On appear it locks the scene and loads
 * the custom battle detail SWF bundle. It then unlocks the scene and adds a header built from the
 * stored area, plus a scroll view holding a new totalization view. The area passed in is used only
 * for the header.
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
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Helpers;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
  public class CustomBattleTotalizationTermViewController : AbstractCustomBattleViewController
  {
    CustomBattleAreaModel mBattleArea;

    public CustomBattleTotalizationTermViewController(DisplayObjectContainer container, CustomBattleAreaModel battleArea) : base(container)
    {
      Content = Content.CUSTOM_BATTLE_TOTALIZATION_TERM;

      mBattleArea = battleArea;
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

    protected override DisplayObjectContainer CreateScrollContentView()
    {
      // The totalization view is built with no arguments and receives nothing from mBattleArea.
      var contentView = new CustomBattleTotalizationView();
      return contentView;
    }

    protected override void RemoveViews()
    {
      base.RemoveViews();
    }

    //--------------------------------------------------------------------------

    void StartAppearTask()
    {
      // The scene stays locked until the final step of the sequence unlocks it once the bundle has
      // loaded.
      MainScene.Instance.Lock(true);
      StopAppearTask();

      RunAppearTask(new IEnumerator[] {
        LoadSwfBundles(LinkageSWF.CUSTOM_BATTLE_DETAIL),
        Routine.Func(() => {
          MainScene.Instance.Unlock();

          AddViews();
        })
      });
    }

    void AddViews()
    {
      // The header is added before the scroll view, matching the order AddViews uses.
      AddHeaderView(mBattleArea);
      AddScrollView();
    }
  }
}
