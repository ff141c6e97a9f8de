/*
 * Opens the event notification detail for one card as a modal on the modal layer, with a close
 * button. Create wires a dismiss callback that hides the controller, tells the caller whether
 * purchases need an update, and then destroys the controller. Dismiss passes the detail
 * controller's UpdateRequired to that callback once and then clears the callback, so later calls
 * do nothing.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class EventNotificationModalNavigationController : ModalNavigationController
    {
        private System.Action<bool> mDismissCallback = null;
        private string mCardId;

        private EventNotificationModalNavigationController(DisplayObjectContainer container, string cardId, Action<bool> dismissCallback)
            : base(container, true)
        {
            mDismissCallback = dismissCallback;
            mCardId = cardId;
        }

        public static EventNotificationModalNavigationController Create(string cardId, Action<bool> dismissCallback)
        {
            EventNotificationModalNavigationController controller = null;
            // The lambda captures the controller variable, which is assigned before any dismissal
            // can run.
            controller = new EventNotificationModalNavigationController(CameraHelper.ModalLayer, cardId,
                updateRequired =>
                {
                    controller.Disappear(true);
                    if (dismissCallback != null)
                    {
                        dismissCallback(updateRequired);
                    }
                    controller.Destroy();
                    controller = null;
                });

            controller.AddCloseButton();
            controller.Appear(true);
            return controller;
        }

        public EventNotificationDetailViewController TopViewController { get; private set; }

        protected override AppViewController CreateTopViewController(Content destinationContent)
        {
            // Kept so that Dismiss can read UpdateRequired from the detail controller.
            TopViewController = new EventNotificationDetailViewController(ContentView, mCardId);
            return TopViewController;
        }

        protected override void Dismiss()
        {
            if (mDismissCallback == null)
            {
                return;
            }

            // Reads TopViewController, which CreateTopViewController set when the top controller
            // was created.
            mDismissCallback(TopViewController.UpdateRequired);

            mDismissCallback = null;
        }
    }
}
