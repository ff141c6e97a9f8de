/*
 * Presents web pages modally inside a navigation controller, over a patterned background and a
 * dimming layer. The first Appear builds the top web view through WebViewFactory for the stored
 * content and URL. Dismiss is passed as its close callback, so a page closing, or the Android back
 * key at the top level, reports to the dismiss callback once. Hash and Context are copied to the
 * web view when it is created, so they must be set before Appear or PresentTopWebViewController.
 */
using pumpkin.display;
using System;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Alerts;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public sealed class ModalWebViewController : AppNavigationController
    {
        private Content mContent;
        private string mURL;

        private BackgroundView mBg_mc;

        private Action<System.Object> mDismissCallback;

        public ModalWebViewController(DisplayObjectContainer container, Content content, string url, Action<System.Object> dismissCallback) : base(container)
        {
            mContent = content;
            mURL = url;
            mDismissCallback = dismissCallback;

            // The navigation bar's back button is hidden; leaving goes through the page itself or
            // the hardware back key.
            NavigationBar.HiddenBackButton = true;
        }

        public String Hash { get; set; }

        public JSONNode Context { get; set; }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // 初回起動
            if (IsEmptyViewController)
            {
                // A page is built only while no view controller is present, so a repeated Appear
                // does not stack a second page.
                PresentTopWebViewController(mContent, mURL);
            }

            EnabledBackHardKey(true);
        }

        /// <summary>
        /// Shows the page animated, as callers that set a hash or context before showing do.
        /// </summary>
        public void Appear()
        {
            Appear(true);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            // dismiss コールバックがなくても複数生成できるようにして、明示的に破棄する。

            mDismissCallback = null;

            // The dismiss callback is cleared first so teardown cannot report a dismissal. The
            // background is then destroyed, removed from ContentView and nulled so this runs once.
            if (mBg_mc != null)
            {
                mBg_mc.Destroy();
                ContentView.removeChild(mBg_mc);
                mBg_mc = null;
            }

            base.Destroy();
        }

        public void PresentTopWebViewController(Content content, string url = null)
        {
            mContent = content;
            mURL = url;

            // Dismiss becomes the page's close callback, so a page closing with a value passes
            // that value on to mDismissCallback.
            WebViewController wvc = WebViewFactory.Create(ContentView, content, Dismiss);

            // A null URL keeps the URL WebViewFactory chose for the content.
            if (mURL != null)
            {
                wvc.WebViewURL = mURL;
            }

            wvc.Hash = this.Hash;
            wvc.Context = this.Context;
            ChangeTopViewController(wvc);
        }

        public override Boolean BackableByAndroidBackButton()
        {
            // The back key is honoured only when the stage is not locked and no alert is open, so
            // it cannot close a page during a locked request or behind an alert.
            return !ApplicationUtils.LockedStage(mContainer_mc.stage) && !Alert.IsActive;
        }

        // --

        protected override void LoadView()
        {
            base.LoadView();

            // 背景
            mBg_mc = new BackgroundView(BackgroundStyle.PATTERN_RED);
            // The clip rect reaches 5 pixels past the stage at top and bottom: y is -5 and the
            // height is STAGE_H + 10.
            mBg_mc.clipRect = new UnityEngine.Rect(0, -5, LayoutUtils.STAGE_W, LayoutUtils.STAGE_H + 10);
            // Index 0 keeps the patterned background behind the web view inside ContentView.
            ContentView.addChildAt(mBg_mc, 0);

            // 暗幕
            BackgroundView bg_mc = new BackgroundView(0.7f);
            // The 0.7 dimming layer sits at the bottom of mView_mc, under everything else in the
            // modal, and fades in.
            mView_mc.addChildAt(bg_mc, 0);
            bg_mc.FadeIn();
        }

        protected override void OnBackHardKeyEvent(System.Object sender, HardKeyBackEventArgs args)
        {
            if (!BackableByAndroidBackButton())
            {
                return;
            }

            // At the top level the back key dismisses the whole modal; deeper in the stack it pops
            // one level.
            if (IsTop)
            {
                Dismiss();
            }
            else
            {
                PopViewController();
            }
        }

        // --

        private void Dismiss(System.Object param = null)
        {
            if (mDismissCallback != null)
            {
                mDismissCallback(param);
            }

            // Clearing the callback after its first call means a second Dismiss, for example from
            // both the page and the back key, does nothing.
            mDismissCallback = null;
        }



    }
}
