/*
 * Extends the standard Alert with a law button placed between the message and the footer. Pressing
 * it records LAW_BUTTON_INDEX as the selection and closes the alert. InitBody adds the button
 * after the base body. AlignAssets runs the base layout first, then moves the button, the second
 * line and the footer.
 */
using System;
using UnityEngine;
using pumpkin.text;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;

namespace EvdeMex.App.ReversiD.Alerts
{
  public class LawAlert : Alert
  {
    private UIButton mLawButton;
    private MovieClip mLaw_btn;

    public LawAlert(
      string title, string message, Action<IAlert, int> callback = null, 
      string closeButtonLabel = "關閉"
    ) : base(title, message, callback, closeButtonLabel) { }

   
    public LawAlert(
      string title,
      string message,
      string positiveLabel = "是",
      string negativeLabel = "否", 
      Action<IAlert, int> selectedCallback = null
    ) : base(title, message, positiveLabel, negativeLabel, selectedCallback) { }
      
  /// <summary>
  /// Builds the two-label variant and shows it at once under parent_mc with the given sound effect.
  /// </summary>
  public static LawAlert Create(DisplayObjectContainer parent_mc, string title, string message, string positiveLabel, string negativeLabel, Action<IAlert, int> callback = null, string se = "sfx_sys005")
    {
      var alert = new LawAlert(title, message, positiveLabel, negativeLabel, callback);
      alert.ShowAt(parent_mc, se);
      return alert;
    }

    public override void Destroy()
    {
      if (mLawButton != null)
      {
        mLawButton.Destroy();
        mLawButton = null;
      }
      base.Destroy();
    }

    protected override void InitBody(string title, string message)
    {
      base.InitBody(title, message);
      AddLawButton();
    }

    protected override void AlignAssets()
    {
      base.AlignAssets();
      // The button is centred horizontally 65 below the message text. For example, a body width of
      // 600 and a button width of 200 give x = 200.
      var nextAssetY = mMessage_mc.y + mMessage_mc.TextHeight + 65;
      mLaw_btn.x = (mBody_mc.width - mLaw_btn.width) / 2;

      mLaw_btn.y = nextAssetY;
      // The second line moves 50 below the button, and the footer is aligned to it again after the
      // base layout.
      mHLine_2_mc.y = mLaw_btn.y + mLaw_btn.height + 50;
      AlignFooter(mHLine_2_mc);
    }

    private void AddLawButton()
    {
      mLaw_btn = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ALERT, "LawButton");
      mBody_mc.addChild(mLaw_btn);
      mLawButton = new UIButton(mLaw_btn, (sender) => {
        SelectedIndex = LAW_BUTTON_INDEX;
        Close();
      });
    }
  }
}
