/*
 * Base for the app's web views. On Appear it slides the page up from below the stage and calls
 * Show only after the motion ends. It announces its visibility through the static Existed flag and
 * WebViewEvent, and PvP is disconnected while a web view is shown and reconnected on Disappear.
 */
using pumpkin.display;
using System;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.tweener;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class WebViewController : AbstractWebViewController
    {
        public WebViewController(DisplayObjectContainer container, string url, Action<System.Object> closeCallback = null) : base(container, url, closeCallback)
        {
        }

        /// <summary>
        /// Starts with an empty delegate, so raising the event never meets a null handler list.
        /// </summary>
        public static event EventHandler<WebViewEventArgs> WebViewEvent = delegate { };

        /// <summary>
        /// Static, so it is shared by all web views and holds whatever the latest Appear, Disappear
        /// or Destroy set.
        /// </summary>
        public static bool Existed { get; private set; }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // 下に隠しておく
            mContainer_mc.y = LayoutUtils.STAGE_H;

            // 表示モーション
            mView_mc.Lock(true);
            mView_mc.MoveTo(mContainer_mc, 0.0f, 0.0f, 0.5f, 0.05f, false, "easeInOutExpo").OnComplete(() => {

                Show();

                mView_mc.Lock(false);
            });

            // 通知
            Existed = true;
            // PvP is disconnected before listeners hear of the appearance, and ConnectPvP in
            // Disappear mirrors it.
            DisconnectPvP();
            WebViewEvent(this, new WebViewEventArgs(true));
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            // 通知
            Existed = false;
            ConnectPvP();
            WebViewEvent(this, new WebViewEventArgs(false));
        }

        public override void Destroy()
        {
            base.Destroy();

            // Destroy clears Existed without calling ConnectPvP or raising WebViewEvent.
            Existed = false;
        }


    }
}
