using System;
using UnityEngine;

using EvdeMex.App.ReversiD.Main;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Alerts;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// Maps SNSType to display names and dispatches link and unlink requests. The per-service
    /// link methods have empty bodies, so their callbacks are never invoked; an unlink asks the server and calls back with its error or null.
    /// </summary>
    public static class SNSLinkHelper
    {

        /// <summary>
        /// Any type other than the three listed displays as "?".
        /// </summary>
        public static string GetSNSName(SNSType type)
        {
            return (type == SNSType.FACEBOOK) ? "Facebook":
                        (type == SNSType.TWITTER) ? "Twitter" :
                        (type == SNSType.LINE) ? "LINE" : "?";
        }

        /// <summary>
        /// Types other than FACEBOOK, TWITTER and LINE do nothing and never call back.
        /// </summary>
        public static void Link(SNSType type, bool forceLogout, bool forceUpdate, Action<ImmutableDeviceLinkModel, APIError> callback)
        {
            switch (type)
            {
                case SNSType.FACEBOOK:
                    LinkFacebook(forceLogout, forceUpdate, callback);
                break;
                case SNSType.TWITTER:
                    LinkTwitter(forceLogout, forceUpdate, callback);
                break;
                case SNSType.LINE:
                    LinkLINE(forceLogout, forceUpdate, callback);
                break;
            }
        }

        /// <summary>
        /// Same dispatch as Link; unknown types are ignored.
        /// </summary>
        public static void Unlink(SNSType type, Action<APIError> callback)
        {
            switch (type)
            {
                case SNSType.FACEBOOK:
                    UnlinkFacebook(callback);
                    break;
                case SNSType.TWITTER:
                    UnlinkTwitter(callback);
                    break;
                case SNSType.LINE:
                    UnlinkLINE(callback);
                    break;
            }
        }

        #region Link

        private static void LinkFacebook(bool forceLogout, bool forceUpdate, Action<ImmutableDeviceLinkModel, APIError> callback)
        {
        }

        private static void LinkTwitter(bool forceLogout, bool forceUpdate, Action<ImmutableDeviceLinkModel, APIError> callback)
        {
        }

        private static void LinkLINE(bool forceLogout, bool forceUpdate, Action<ImmutableDeviceLinkModel, APIError> callback)
        {
        }

        #endregion

        #region Unlink

        private static void UnlinkFacebook(Action<APIError> callback)
        {
            FacebookUnlinkAPI api = new FacebookUnlinkAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender) => callback(null), (sender, error) => callback(error));
            api.Send();
        }

        private static void UnlinkTwitter(Action<APIError> callback)
        {
            TwitterUnlinkAPI api = new TwitterUnlinkAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender) => callback(null), (sender, error) => callback(error));
            api.Send();
        }

        private static void UnlinkLINE(Action<APIError> callback)
        {
            LineUnlinkAPI api = new LineUnlinkAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender) => callback(null), (sender, error) => callback(error));
            api.Send();
        }

        #endregion
    }
}
