/*
 * Shows an alert with a title, a message, one button per ButtonLinkInfo and a close button, built
 * in the constructor and then laid out. Each link button passes its position in the list to the
 * selection callback. The first entry reports 0, the second 1, and so on.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Alerts
{
  public class LinksAlert : AbstractAlert
  {
    private List<AlertButton> mLinkButtonList = new List<AlertButton>();

    public LinksAlert(string title, string message, List<ButtonLinkInfo> buttonLinkInfo, Action<IAlert, int> selectCallback) : base(selectCallback)
    {
      InitBody(title, message, buttonLinkInfo);
      Layout();
    }

    public override void Destroy()
    {
      if (mLinkButtonList != null)
      {
        // Each button is destroyed before the list is emptied.
        mLinkButtonList.ForEach(btn => { btn.Destroy(); });
        mLinkButtonList.Clear();
      }
      base.Destroy();
    }

    protected override MovieClip CreateBody()
    {
      var alert_mc = Linkage("AlertView");
      return alert_mc.getChildByName<MovieClip>("body_mc");
    }

    protected override void AlignAssets()
    {
      AlignTitleLine();

      float nextAssetY = mHLine_1_mc.y + mHLine_1_mc.height;
      mMessage_mc.y = nextAssetY + 40;
      nextAssetY = mMessage_mc.y + mMessage_mc.TextHeight;

      mHLine_2_mc.y = nextAssetY + 40;
      if (mLinkButtonList.Count > 0)
      {
        // Buttons stack 20 apart below the second line. Example: a line at 300 with height 2 and
        // buttons 80 high put the first button at 332 and the second at 432, with the footer 25
        // below the last.
        nextAssetY = mHLine_2_mc.y + mHLine_2_mc.height + 10;
        var index = 0;
        mLinkButtonList.ForEach(btn =>
          {
            btn.x = 137;
            btn.y = nextAssetY + 20 + index * btn.height;
            btn.Button.SetY(btn.y);
            nextAssetY = btn.y + btn.height;
          });
        mFooter_mc.y = nextAssetY + 25;
      }
      else
      {
        // With an empty list there are no buttons, so the footer is placed from the second line.
        AlignFooter(mHLine_2_mc);
      }
    }

    private void InitBody(string title, string message, List<ButtonLinkInfo> infoList)
    {
      InitLines();
      AddTitle(title, 53);
      AddMessage(message, 305);
      AddLinkButtons(infoList);
      AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, null, true, CLOSE_LABEL);
    }

    private void AddLinkButtons(List<ButtonLinkInfo> infoList)
    {
      var count = 0;
      // A null list throws here; count goes up by one per entry to give the indices.
      infoList.ForEach(info =>
      {
        var btn = new AlertButton(count++, info.Name, (sender, index) =>
        {
          Select(index);
        }, AlertButtonStyle.DARK_BROWN_1);
        mBody_mc.addChild(btn);
        mLinkButtonList.Add(btn);
      });
    }
  }
}
