/*
 * Invite-accept screen that sets its content to PVP_INVITE_ACCEPT and passes the ready type and a
 * timeout, 30 seconds by default, to the connecting base class; its Appear, Disappear and Destroy
 * only call the base versions.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers {
    public class PvPInviteAcceptViewController : AbstractPvPConnectingViewController {

        public PvPInviteAcceptViewController(DisplayObjectContainer container, PvPReadyType readyType, int timeoutSeconds = 30) : base(container, readyType, timeoutSeconds) {

            this.Content = Content.PVP_INVITE_ACCEPT;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated) {
            base.Disappear(animated);
        }

        public override void Destroy() {
            base.Destroy();
        }
    }
}
