/*
 * Groups the app's analytics and logging entry points. AdLogger and ADReporter invoke the launch
 * callback, and ADReporter keeps a bounded retry counter. CrashlyticsLogger records messages as
 * custom exceptions when the user is a log target. FoxLogger sends purchase and session events to
 * FoxPlugin. WebPageViewLogger posts page-view and share logs through API objects tied to the
 * current session.
 */
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Prefs;

namespace EvdeMex.App.ReversiD.Logger
{
    public static class AdLogger
    {
        public static void SendLaunch(string userId, Action successCallback)
        {
            // Unlike ADReporter.SendLaunch there is no null check, so callers must pass a
            // callback.
            successCallback();
        }

        public static void SendResume(string userId)
        {
        }

        public static void SendStartDownloadBundle()
        {
        }

        public static void SendCompleteDownloadBundle()
        {
        }

        public static void SendStartFirstPlay()
        {
        }

        public static void SendCompleteHowToBattle()
        {
        }

        public static void SendCompleteFirstPlay()
        {
        }
    }

    class ADReporter
    {
        const int INTERVAL = 3000;
        const int MAX = 5;
        private object mEvent;
        /// <summary>
        /// Starts at 1 and is raised before each comparison with MAX, so four calls schedule a
        /// retry and the fifth gives up.
        /// </summary>
        private int mCount = 1;

        internal ADReporter(object e)
        {
            mEvent = e;
        }

        internal void SendLaunch(Action successCallback)
        {
            if (successCallback != null) successCallback();
        }

        internal void SendResume()
        {
        }

        internal void SendCustom()
        {
        }

        void Retry(Action action)
        {
            // Passes a null callback, so giving up calls nothing.
            Retry((callback) => { action(); }, null);
        }

        /// <summary>
        /// Each call below the limit runs action after INTERVAL with the same callback. Once mCount
        /// passes MAX, the callback runs at once instead and nothing more is scheduled.
        /// </summary>
        void Retry(Action<Action> action, Action successCallback)
        {
            mCount++;

            if (mCount > MAX)
            {
                if (successCallback != null) successCallback();
                return;
            }

            Timer.SetTimeout(INTERVAL, () =>
            {
                action(successCallback);
            });
        }
    }

    public static class CrashlyticsLogger
    {
        public static void Log(string text, Dictionary<string, string> options = null)
        {

            if (!StaticData.Instance.IsLogTarget)
            {
                return;
            }

            // Options become Crashlytics key-values before the record, so they are attached to it.
            if (options != null)
            {
                foreach (var op in options)
                {
                    Fabric.Crashlytics.Crashlytics.SetKeyValue(op.Key, op.Value);
                }
            }

            if (text == null) text = "null";

            // The user name is set to the current user id on every log.
            Fabric.Crashlytics.Crashlytics.SetUserName(UserPrefs.UserId.ToString());
            // The message is recorded as a custom exception named "Log" carrying the current stack
            // trace.
            Fabric.Crashlytics.Crashlytics.RecordCustomException("Log", text, Environment.StackTrace);
        }
    }

    public static class FoxLogger
    {
        public static void SendConversion(string browserAdTrackingURL)
        {
        }

        public static void SendFirstClassUpBr2()
        {
            int propId = 7639;
            SendLtv(propId);
        }

        public static void SendFirstClassUpBr1()
        {
            int propId = 7640;
            SendLtv(propId);
        }

        public static void SendPurchase(int price)
        {

            // Currency and price are added as parameters before sendLtv. A separate purchase event
            // then repeats the price with quantity 1.
            FoxPlugin.addParameter("_currency", "JPY");
            FoxPlugin.addParameter("_price", price.ToString());
            FoxPlugin.sendLtv(10288);
            FoxPlugin.sendEventPurchase("purchase",
                null,
                null,
                null,
                null,
                string.Empty,
                price,
                1,
                "JPY");
        }

        /// <summary>
        /// Meant to run as a coroutine: the session start is sent only after delaySeconds.
        /// </summary>
        public static IEnumerator SendStartSession(float delaySeconds)
        {
            yield return new UnityEngine.WaitForSeconds(delaySeconds);
            FoxPlugin.sendStartSession();
        }

        static void SendLtv(int id)
        {
        }
    }

    public static class WebPageViewLogger
    {
        public const string FROM_MENU_BTN = "menuBtn";

        public static void SendIfPossible(string callFrom, string callTo)
        {
            // Nothing is sent without a valid session or with a null destination.
            if (!UserManager.Instance.HaveValidSession)
            {
                return;
            }
            if (callTo == null)
            {
                return;
            }
            var api = new PageViewAPI(UserManager.Instance.Session);
            api.Send(callFrom, callTo);
        }

        public static void SendFriendInviteLog(string type)
        {
            // Unknown share types map to null and nothing is sent.
            var str = ConvertSNSLogRequest(type);
            if (str == null)
            {
                return;
            }
            var api = new InviteLogAPI(UserManager.Instance.Session);
            api.Send(str);
        }

        public static void SendCustomBattleShareLog(string type)
        {
            var str = ConvertSNSLogRequest(type);
            if (str == null)
            {
                return;
            }
            var api = new CustomBattleShareLogAPI(UserManager.Instance.Session);
            api.Send(str);
        }

        /// <summary>
        /// Maps a share channel to its one-letter code, e.g. "line" gives "l"; anything else gives
        /// null.
        /// </summary>
        private static string ConvertSNSLogRequest(string type)
        {
            switch (type)
            {
                case "facebook":
                    return "f";
                case "line":
                    return "l";
                case "twitter":
                    return "t";
                case "mail":
                    return "m";
                case "copy":
                    return "c";
                default:
                    return null;
            }
        }
    }
}
