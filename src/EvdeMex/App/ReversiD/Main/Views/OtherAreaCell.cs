/*
 * A battle-area cell that shows a banner, a fixed first frame and a duration view with a fixed
 * message color for one IOtherAreaCellInfo. UpdateCellInfo stores the info before refreshing,
 * because GetBannerId reads it.
 */
using UnityEngine;

using pumpkin.display;
using pumpkin.swf;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Views {
  public class OtherAreaCell : BattleAreaCell {
    IOtherAreaCellInfo mCellInfo;

    public OtherAreaCell () {
    }

    public void UpdateCellInfo (IOtherAreaCellInfo cellInfo) {
      // A null info leaves whatever the cell showed before.
      if (cellInfo == null) {
        return;
      }
      mCellInfo = cellInfo;
      mBanner_mc.Update (GetBannerId (), 0f, 0f);
      UpdateFrame ();
      // The prefix is assigned before the duration view's Update is called.
      mDurationView_mc.ToTimePrefix = "開放日期";
      mDurationView_mc.Update (GetMessageColor (), mCellInfo.ToTime);
    }

    /// <summary>
    /// セル画像を生成する.
    /// </summary>
    /// <returns>セル画像.</returns>
    protected override MovieClip CreateAsset () {
      return LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_COMMON, "QuestCell");
    }

    /// <summary>
    /// 枠を更新する.
    /// </summary>
    protected override void UpdateFrame () {
      mFrame_mc.gotoAndStop (1);
    }

    protected override string GetBannerId () {
      return mCellInfo.BannerId;
    }

    protected override UnityEngine.Color GetMessageColor () {
      return ColorUtils.HexToColor (0xf2c045);
    }
  }
}
