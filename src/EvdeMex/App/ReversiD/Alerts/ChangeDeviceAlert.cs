/*
 * Builds a device-transfer menu from a prebuilt view whose named button clips map to four result
 * indices. Passcode and Facebook go through AddAlertButton. The notes and transfer-flow buttons
 * are plain UIButtons that set SelectedIndex and close the alert themselves, so Destroy releases
 * those two separately.
 */
using System;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.swf;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Alerts
{
    public class ChangeDeviceAlert : AbstractAlert
    {
        /// <summary>
        /// Result indices 1 to 4, one for each menu button.
        /// </summary>
        public const int PASSCODE_INDEX = 1;
        public const int FACEBOOK_INDEX = 2;
        public const int NOTES_INDEX = 3;
        public const int CHANGE_DEVICE_FLOW_INDEX = 4;

        private UIButton mNoteButton;
        private UIButton mChangeDeviceFlowButton;

        public ChangeDeviceAlert(Action<IAlert, int> callback)
            : base(callback)
        {
            InitBody();
            Layout();
        }

        public override void Destroy()
        {
            base.Destroy();
            mNoteButton.Destroy();
            mChangeDeviceFlowButton.Destroy();
        }

        protected override MovieClip CreateBody()
        {
            // The button clips looked up in InitBody are found by instance name inside this
            // body_mc child.
            MovieClip alertView_mc = Linkage("ChangeDeviceAlertView");
            return alertView_mc.getChildByName<MovieClip>("body_mc");
        }

        private void InitBody()
        {
            AddTitle("データの引継ぎ", 53);
            AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("close_btn"), false);
            AddAlertButton(PASSCODE_INDEX, "引継ぎパスワード", AlertButtonStyle.DARK_BROWN_1, mBody_mc.AsMovieClip("passcode_btn"));
            AddAlertButton(FACEBOOK_INDEX, "Facebook連携", AlertButtonStyle.DARK_BROWN_1, mBody_mc.AsMovieClip("facebook_btn"));

            MovieClip notes_btn = mBody_mc.AsMovieClip("notes_btn");
            // SelectedIndex is assigned before Close so the chosen index is already set when
            // closing runs.
            mNoteButton = new UIButton(notes_btn, (sender) =>
            {
                SelectedIndex = NOTES_INDEX;
                Close();
            }, null);

            MovieClip changeDeviceFlow_btn = mBody_mc.AsMovieClip("changeDeviceFlow_btn");
            mChangeDeviceFlowButton = new UIButton(changeDeviceFlow_btn, (sender) =>
            {
                SelectedIndex = CHANGE_DEVICE_FLOW_INDEX;
                Close();
            }, null);
        }
    }
}
