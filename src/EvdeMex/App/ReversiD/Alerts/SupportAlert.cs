/*
 * Shows the support menu: a title, one button per Content value except REQUEST, and a close
 * button, laid out as a centred vertical column. Each button reports its Content value as an int
 * to the selection callback, so the caller can cast the index back to Content.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.Alerts
{
  public class SupportAlert : AbstractAlert
  {
    /// <summary>
    /// These values serve as button indices and as the loop bound, so they must stay consecutive
    /// from 0.
    /// </summary>
    public enum Content
    {
      CONTACT = 0,
      REQUEST = 1,
      RULE = 2,
      CLEAR_ALL_CACHE = 3,
      CLEAR_UNUSED_CACHE = 4,
      PURCHASE_COMPLETE = 5,
    }

    private List<AlertButton> mContentButtons = new List<AlertButton>();

    public SupportAlert(Action<IAlert, int> selectCallback) : base(selectCallback)
    {
      InitLines();
      AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.SUPPORT), 53);
      AddSupportButtons();
      AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, null, true, CLOSE_LABEL);
      Layout();
    }

    public override void Destroy()
    {
      mContentButtons.ForEach(btn => { btn.Destroy(); });
      mContentButtons = null;
      base.Destroy();
    }

    protected override void Layout()
    {
      base.Layout();
    }

    protected override MovieClip CreateBody()
    {
      var alert_mc = Linkage("AlertView");
      return alert_mc.getChildByName<MovieClip>("body_mc");
    }

    protected override void AlignAssets()
    {
      AlignTitleLine();

      const float marginY = 12.5f;
      float baseMarginY = 37.5f;

      var count = 0;
      foreach(var btn in mContentButtons)
      {
        // The first button sits 37.5 below the first line's y, and each later one sits its height
        // plus 12.5 further down. For example, a line at 100 and buttons 80 high give 137.5, 230
        // and 322.5.
        float extraMarginY = count * (btn.height + marginY);
        btn.x = (mBody_mc.width - btn.width) * 0.5f;
        btn.y = mHLine_1_mc.y + baseMarginY + extraMarginY;
        btn.Button.SetY(btn.y);
        // Set again on every pass, so the second line ends up 17.5 below the last button.
        mHLine_2_mc.y = btn.y + btn.height + baseMarginY - 20.0f;
        ++count;
      }
      
      AlignFooter(mHLine_2_mc);
    }

    private void AddSupportButtons()
    {
      var max = Enum.GetValues(typeof(Content)).Length;
      for (var i = 0; i < max; ++i)
      {
        // REQUEST is skipped, so the indices sent are 0, 2, 3, 4 and 5.
        if (i == (int)Content.REQUEST)
        {
          continue;
        }
        
        var btn = new AlertButton(i, GetContentName(i), (sender, index) =>
        {
          Select(index);
        }, AlertButtonStyle.DARK_BROWN_1);
        mContentButtons.Add(btn);
        mBody_mc.addChild(btn);
      }
    }

    private string GetContentName(int index)
    {
      switch ((Content)index)
      {
      case Content.CONTACT:   return "客服系統";
      case Content.REQUEST:   return "用戶建議回函";
      case Content.RULE:      return "使用者條約";
      case Content.CLEAR_ALL_CACHE:         return "清除所有快取";
      case Content.CLEAR_UNUSED_CACHE:      return "清除無用的快取";
      case Content.PURCHASE_COMPLETE:      return "購買處理完成";
      // An index outside Content gets a placeholder label.
      default:                return " ? ";
      }
    }
  }
}
