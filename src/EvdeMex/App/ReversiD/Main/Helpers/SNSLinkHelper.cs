/*
 * Links and unlinks the signed-in user's account with Facebook, Twitter or LINE. Link picks a
 * routine for the service that runs the SDK sign-in inside the SDK's own callbacks. That routine
 * builds the matching link request on UserManager.Instance.Session and passes its outcome to the
 * caller as a (model, error) pair with the other side null. Unlink skips the SDK and only sends
 * the server request. Results arrive asynchronously, and nothing here keeps state between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using TwitterKit.Unity;
using Line.LineSDK;

using EvdeMex.App.ReversiD.Main;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Alerts;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// Maps SNSType to display names and dispatches link and unlink requests. A link signs in with
    /// the service's SDK (after a logout when forceLogout) and sends its token to the server; it
    /// calls back with the linked result, or with the sign-in's or the server's error. An unlink
    /// asks the server and calls back with its error or null.
    /// </summary>
    public static class SNSLinkHelper
    {

        public static string GetSNSName(SNSType type)
        {
            // Any value other than the three known services yields "?".
            return (type == SNSType.FACEBOOK) ? "Facebook":
                        (type == SNSType.TWITTER) ? "Twitter" :
                        (type == SNSType.LINE) ? "LINE" : "?";
        }

        public static void Link(SNSType type, bool forceLogout, bool forceUpdate, Action<ImmutableDeviceLinkModel, APIError> callback)
        {
            // A type outside these three cases falls through the switch, so the callback is never
            // invoked.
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

        public static void Unlink(SNSType type, Action<APIError> callback)
        {
            // As in Link, an unknown type leaves the callback uncalled.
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
            // Logout and login run only from the FB.Init completion callback, so they happen after
            // initialisation finishes.
            FB.Init(() => {
                // Logout happens only when it is requested and a session exists, so the login
                // below starts without a session.
                if (forceLogout && FB.IsLoggedIn)
                {
                    FB.LogOut();
                }
                FB.LogInWithReadPermissions(new List<string> { "public_profile" }, (ILoginResult result) => {
                    // An SDK error, a user cancel and a missing token are all reported as the same
                    // FACEBOOK_LOGIN_ERROR, without the SDK's detail.
                    if (result.Error != null || result.Cancelled || result.AccessToken == null)
                    {
                        callback(null, new APIError(APIStatus.FACEBOOK_LOGIN_ERROR, null));
                        return;
                    }
                    FacebookLinkAPI api = new FacebookLinkAPI(UserManager.Instance.Session);
                    // Server success maps to (model, null) and server failure to (null, error), so
                    // after a good sign-in the caller sees the server's own error and not a login
                    // error.
                    api.RegisterCallback((sender, model) => callback(model, null), (sender, error) => callback(null, error));
                    api.Send(result.AccessToken.TokenString, forceUpdate);
                });
            });
        }

        private static void LinkTwitter(bool forceLogout, bool forceUpdate, Action<ImmutableDeviceLinkModel, APIError> callback)
        {
            Twitter.Init();
            // Unlike Facebook, logout here runs whenever forceLogout is set, without checking for
            // an existing session.
            if (forceLogout)
            {
                Twitter.LogOut();
            }
            // On success, both the session's token and its secret go to the server. On failure,
            // the SDK's ApiError is dropped and replaced by TWITTER_LOGIN_ERROR.
            Twitter.LogIn((TwitterSession session) => {
                TwitterLinkAPI api = new TwitterLinkAPI(UserManager.Instance.Session);
                api.RegisterCallback((sender, model) => callback(model, null), (sender, error) => callback(null, error));
                api.Send(session.authToken.token, session.authToken.secret, forceUpdate);
            }, (ApiError error) => callback(null, new APIError(APIStatus.TWITTER_LOGIN_ERROR, null)));
        }

        private static void LinkLINE(bool forceLogout, bool forceUpdate, Action<ImmutableDeviceLinkModel, APIError> callback)
        {
            // The login is wrapped in an action so it can run either at once or from the logout
            // callback. Match sends a LoginResult to the link request and any Error to
            // LINE_LOGIN_ERROR.
            Action login = () => LineSDK.Instance.Login(new[] { "profile" }, result => result.Match((LoginResult value) => {
                LineLinkAPI api = new LineLinkAPI(UserManager.Instance.Session);
                api.RegisterCallback((sender, model) => callback(model, null), (sender, error) => callback(null, error));
                api.Send(value.AccessToken.Value, forceUpdate);
            }, (Error error) => callback(null, new APIError(APIStatus.LINE_LOGIN_ERROR, null))));
            if (forceLogout)
            {
                // Login waits for logout to complete and runs whatever the logout result was. The
                // return keeps login from running a second time below.
                LineSDK.Instance.Logout(result => login());
                return;
            }
            login();
        }

        #endregion

        #region Unlink

        private static void UnlinkFacebook(Action<APIError> callback)
        {
            // Success is reported as callback(null), so a null error means the account was
            // unlinked.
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
