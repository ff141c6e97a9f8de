/*
 * Builds the title screen from the login UI's TopView symbol and wraps its child clips in
 * UIButtons that call the constructor's callbacks. The constructor leaves the buttons hidden and
 * untappable, and Show later reveals them with a fade. The ShowUI and HiddenChangeDevice
 * properties, the banner shift and the sign-in frame each change only the button clips, while
 * Layout scales the whole asset to the stage. Destroy releases the four buttons before the base
 * view.
 */
using System;
using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Login.Views
{
    /// <summary>
    /// The title screen: the logo and the start, change-device, support and Google Play sign-in
    /// buttons of the login UI's "TopView" symbol. The buttons are hidden (ShowUI false) while a
    /// login runs.
    /// </summary>
    public class TopView : AppDisplayObjectContainer
    {
        private UIButton mStartButton;
        private UIButton mChangeDeviceButton;
        private UIButton mSupportButton;
        private UIButton mSigninServiceButton;
        private MovieClip mButtons_mc;
        private MovieClip mSigninService_btn;
        private bool mHiddenChangeDevice;

        //--------------------------------------------------
        // public methods
        //--------------------------------------------------

        public TopView(Action startCallback, Action changeDeviceCallback, Action supportCallback, Action signinServiceCallback)
        {
            // This must run first, because the child lookups below read mAsset_mc.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_LOGIN_UI, "TopView"));

            mButtons_mc = AsMovieClip(mAsset_mc, "buttons_mc");
            // The sender is ignored and the callback is called as given, so a null callback throws
            // when its button is tapped.
            mStartButton = new UIButton(AsMovieClip(mButtons_mc, "start_btn"), (sender) => { startCallback(); });
            mChangeDeviceButton = new UIButton(AsMovieClip(mButtons_mc, "changeDevice_btn"), (sender) => { changeDeviceCallback(); });
            mSupportButton = new UIButton(AsMovieClip(mButtons_mc, "support_btn"), (sender) => { supportCallback(); });
            // The sign-in clip is also kept as a field so that UpdateSigninServiceBtn can switch
            // its frame.
            mSigninService_btn = AsMovieClip(mButtons_mc, "signinService_btn");
            mSigninServiceButton = new UIButton(mSigninService_btn, (sender) => { signinServiceCallback(); });
            AsTextField(mAsset_mc, "version_txt").text = "Ver." + ApplicationUtils.APP_VERSION;

            // The buttons start hidden and unclickable until Show sets ShowUI to true.
            ShowUI = false;
            Layout();
        }

        public override void Destroy()
        {
            // The buttons are destroyed before base.Destroy tears down the asset that holds their
            // clips.
            mStartButton.Destroy();
            mChangeDeviceButton.Destroy();
            mSupportButton.Destroy();
            mSigninServiceButton.Destroy();
            base.Destroy();
        }

        /// <summary>
        /// Shows the buttons, fading the view in.
        /// </summary>
        public void Show()
        {
            ShowUI = true;
            FadeIn(this, 0.3f);
        }

        public bool ShowUI
        {
            // The getter reads only the visibility. The setter also sets mouseChildrenEnabled, so
            // hidden buttons cannot receive taps.
            get { return mButtons_mc.visible; }
            set
            {
                mButtons_mc.visible = value;
                mButtons_mc.mouseChildrenEnabled = value;
            }
        }

        public bool HiddenChangeDevice
        {
            get { return mHiddenChangeDevice; }
            set
            {
                mHiddenChangeDevice = value;
                // Only the button's asset is hidden; the flag itself is stored separately so the
                // getter returns the value that was set.
                mChangeDeviceButton.Asset.visible = !value;
            }
        }

        /// <summary>
        /// Lifts the buttons above a rotation banner of the given height at the stage's bottom.
        /// </summary>
        public void MoveForRotationBanner(float bannerHeight)
        {
            // Each call subtracts again rather than setting a position. A y of 900 with a banner
            // of 100 becomes 800, and a second call makes it 700.
            mButtons_mc.y -= bannerHeight;
        }

        public void UpdateSigninServiceBtn(bool connected)
        {
            // The clip must have frames labelled "signin" and "signout".
            mSigninService_btn.gotoAndStop(connected ? "signin" : "signout");
        }

        //--------------------------------------------------
        // overriden methods
        //--------------------------------------------------

        protected override void Layout()
        {
            base.Layout();
            // The scale is applied after the base layout has run.
            LayoutUtils.ScaleToStageScale(mAsset_mc);
        }
    }
}
