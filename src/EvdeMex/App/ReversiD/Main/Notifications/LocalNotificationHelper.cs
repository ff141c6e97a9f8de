/*
 * Keeps one fixed array of every local notification and applies registration or unregistration to
 * each in turn. UnregisterAll cancels each stored registration. For each notification that reports
 * it already fired and has a push id, it sends ReadPushNotificationAPI when the user session is
 * valid. It then clears all local notifications on the device.
 */
using EvdeMex.App.ReversiD.Main.Models;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Notifications
{
    /// <summary>
    /// ローカル通知のユーティリティ
    /// </summary>
    public static class LocalNotificationHelper
    {
        /// <summary>
        /// Most entries are the per-type singletons. OthellotoSeasonNotification appears as three
        /// separate instances with indexes 0, 1 and 2, each reading its own element of the settings
        /// array and using its own storage key.
        /// </summary>
        private static ILocalNotification[] mNotifications = {
            LocalNotification<RemindNotification>.Instance,
            LocalNotification<FirstPlayNotification>.Instance,
            LocalNotification<PvPPromoNotification>.Instance,
            LocalNotification<MissionRewardNotification>.Instance,
            LocalNotification<MissionBeginnerNotification>.Instance,
            LocalNotification<BeginnerLoginBonusNotification>.Instance,
            LocalNotification<WeeklyRemindNotification>.Instance,
            LocalNotification<GiftExpiredNotification>.Instance,
            LocalNotification<ClassMatchStockMaxNotification>.Instance,
            LocalNotification<ClassMatchSeasonNotification>.Instance,
            new OthellotoSeasonNotification(0),
            new OthellotoSeasonNotification(1),
            new OthellotoSeasonNotification(2)
        };

        public static void Init()
        {
            
        }

        public static void RegisterIfRequiredAll()
        {
            // Each notification checks its own conditions, so some may schedule and others not;
            // the array order is the order of the attempts.
            foreach (ILocalNotification listener in mNotifications) {
                listener.RegisterIfRequired();
            }
        }

        public static void UnregisterAll()
        {
            // The session check is read once, before the loop.
            bool hasValidSession = UserManager.Instance.HaveValidSession;

            // 各ローカルプッシュの解除
            foreach (ILocalNotification listener in mNotifications) {
                // Unregister must run for every entry so its stored record is deleted and its
                // fired count updated, even when no report is sent.
                bool isFired = listener.Unregister();

                // All three conditions must hold: a valid session, a fire date already passed, and
                // a configured push id.
                if (hasValidSession && isFired && !string.IsNullOrEmpty(listener.pushId)) {
                    var api = new ReadPushNotificationAPI(UserManager.Instance.Session);
                    api.Send(listener.pushId);
                }
            }

            // 通知済みの解除
            AndroidNotificationManager.instance.CancelAllLocalNotifications();
        }

    }
}
