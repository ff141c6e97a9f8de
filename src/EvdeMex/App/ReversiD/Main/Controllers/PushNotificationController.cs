/*
 * Shows queued push notifications one alert at a time, then calls the completion callback. Appear
 * starts an enumerator that takes the next notification from the queue and shows an alert titled
 * through StaticData by its push id. It then yields each frame until that alert is closed before
 * moving on. The queue given to the constructor is the one that is drained, so it is empty when
 * the loop ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using pumpkin.display;

using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Notifications;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class PushNotificationController : AppViewController
    {
        private Queue<IPushNotification> mPendingNotificationQueue;
        private Action mCompleteCallback;

        public PushNotificationController(DisplayObjectContainer container, Queue<IPushNotification> pendingQueue, Action completeCallback) : base(container)
        {
            mPendingNotificationQueue = pendingQueue;
            mCompleteCallback = completeCallback;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();

            // Clearing the callback after teardown means a Complete that arrives later does
            // nothing.
            mCompleteCallback = null;
        }

        private void StartAppearTask()
        {
            StopAppearTask();

            RunAppearTask(ShowPushNotificationAlerts(),
                          Routine.Func(() =>
                          {
                              Complete();
                          }));
        }

        /// <summary>
        /// With an empty queue the loop is skipped, and the enumerator ends at once without showing
        /// an alert.
        /// </summary>
        private IEnumerator ShowPushNotificationAlerts()
        {
            while (mPendingNotificationQueue.Count > 0)
            {
                // Reset for each notification; the alert's callback sets it to false so the inner
                // loop below stops waiting.
                var waiting = true;
                var notificationData = mPendingNotificationQueue.Dequeue();

                Alert.Create(CameraHelper.AlertLayer,
                             StaticData.Instance.GetPushNotificationTitle(notificationData.PushId),
                             notificationData.Description,
                             (sender, index) =>
                             {
                                 waiting = false;
                             }, "關閉", "sfx_sys005");

                while (waiting)
                {
                    yield return null;
                }
            }

            yield break;
        }

        private void Complete()
        {
            // The callback is not cleared here, so it fires on every call until Destroy clears it.
            if (mCompleteCallback != null)
            {
                mCompleteCallback.Invoke();
            }
        }
    }
}
