/*
 * Shows a connecting screen with a countdown while a PvP match is being set up. Its timeout, its
 * cancel action and the hardware back key all feed into the ready flow of the base class. Appear
 * adds the view and registers the back handler. Disappear and Destroy remove the view and
 * unregister the handler, so the two stay paired over the screen's life.
 */
using pumpkin.display;
using pumpkin.events;

using EvdeMex.App.ReversiD.Main.PvP;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public abstract class AbstractPvPConnectingViewController : AbstractPvPReadyViewController
    {
        public const int TIMEOUT_SECONDS_CONNECTING = 30;

        private ConnectingView mConnectingView_mc = null;

        private int mTimeoutSeconds = TIMEOUT_SECONDS_CONNECTING;

        public AbstractPvPConnectingViewController(DisplayObjectContainer container, PvPReadyType readyType, int timeoutSeconds = TIMEOUT_SECONDS_CONNECTING) : base(container)
        {
            Content = Content.PVP_INVITE;
            Title = "連線中";
            ReadyType = readyType;
            // Replaces the default of TIMEOUT_SECONDS_CONNECTING; AddConnectingView later hands
            // this value to StartCountDown.
            mTimeoutSeconds = timeoutSeconds;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            AddConnectingView();

            // == Hardkey ==
            HardKeyInputService.Instance.RegisterBackEvent(OnBackEvent);
        }

        public override void Disappear(bool animated)
        {
            RemoveConnectingView();

            // == Hardkey ==
            HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);

            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveConnectingView();

            // == Hardkey ==
            HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);

            base.Destroy();
        }

        /// <summary>
        /// Destroys the view, detaches it from mView_mc and clears the field. With no view present
        /// it does nothing, so Disappear and Destroy can both call it.
        /// </summary>
        protected void RemoveConnectingView()
        {
            if (mConnectingView_mc != null)
            {
                mConnectingView_mc.Destroy();
                mView_mc.removeChild(mConnectingView_mc);
                mConnectingView_mc = null;
            }
        }

        private void AddConnectingView()
        {
            // Clearing any existing view first keeps at most one connecting view on screen if
            // Appear runs again.
            RemoveConnectingView();

            // When the countdown runs out, the first callback fails the ready flow with TIMEOUT
            // through TimeoutReady. The second callback cancels the search through CancelReady.
            mConnectingView_mc = new ConnectingView(() =>
            {
                TimeoutReady();
            }, () =>
            {
                CancelReady();
            });

            mView_mc.addChild(mConnectingView_mc);

            mConnectingView_mc.StartCountDown(mTimeoutSeconds);
            mConnectingView_mc.StartHint(HintType.PVP, 604f);
        }

        private void OnBackEvent(object sender, HardKeyBackEventArgs args)
        {
            // The back key cancels only when HardKeyBackable allows back navigation for the PvP
            // ready flow; otherwise the press is ignored here.
            if (HardKeyBackable.BackablePvPReadyNavigation())
            {
                CancelReady();
            }
        }
    }
}
