using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Notifications;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// Gets the player's session and hands it to UserManager. The device's own account is kept
    /// by its UUID and salt (/auth/uuid makes a new one, /auth/session opens it); an account
    /// service's sign-in (iCAN) or a passcode is traded for an activate token (/auth/adddevice)
    /// that opens the account on this device (/auth/activatedevice). The callbacks of the last
    /// request are kept, so CreateNewUser answers them.
    /// </summary>
    public class LoginHelper
    {
        private Action mSuccessCallback;
        private Action<APIError> mFailureCallback;

        public void RetrieveSession(bool forceCreate, Action success, Action<APIError> failure)
        {
            mSuccessCallback = success;
            mFailureCallback = failure;

            var session = UserManager.Instance.Session;
            if (!session.HaveValidUUID)
            {
                CreateNewUser();
                return;
            }
            SendSession(session.UUID, session.Salt, forceCreate);
        }

        /// <summary>
        /// Without the service's sign-in (no token), the device's own account is used.
        /// </summary>
        public void RetreiveSessionWithSNSType(SNSType snsType, bool forceLogout, Action success, Action<APIError> failure)
        {
            var token = (snsType == SNSType.ICAN) ? ICanToken : null;
            if (string.IsNullOrEmpty(token))
            {
                RetrieveSession(false, success, failure);
                return;
            }

            mSuccessCallback = success;
            mFailureCallback = failure;
            var api = new AddDeviceAPI();
            api.RegisterCallback((sender, activateToken) => ActivateDevice(activateToken), (sender, apiError) => Failure(apiError));
            api.SendWithICan(token);
        }

        public void RetrieveSessionWithPasscode(string contactId, string passcode, Action success, Action<APIError> failure)
        {
            mSuccessCallback = success;
            mFailureCallback = failure;
            var api = new AddDeviceAPI();
            api.RegisterCallback((sender, activateToken) => ActivateDevice(activateToken), (sender, apiError) => Failure(apiError));
            api.SendWithPasscode(contactId, passcode);
        }

        /// <summary>
        /// A new account for this device, then its session.
        /// </summary>
        public void CreateNewUser()
        {
            var api = new UuidAPI();
            api.RegisterCallback((sender, newUser) => {
                SendSession(newUser.UUID, newUser.Salt, true);
            }, (sender, apiError) => Failure(apiError));
            api.Send(string.Empty, string.Empty, PushNotificationManager.RetrievedPushToken);
        }

        /// <summary>
        /// Links the signed-in iCAN account to the session's player; the callback gets null on
        /// success.
        /// </summary>
        public void LinkICan(Action<APIError> callback)
        {
            var api = new ICanLinkAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, deviceLink) => {
                callback(null);
            }, (sender, apiError) => {
                callback(apiError);
            });
            api.Send(ICanToken);
        }

        private static string ICanToken
        {
            get
            {
                var loginData = JSON.Parse(SDKWrapper.Instance.GetLoginData());
                return (loginData == null) ? null : (string)loginData["token"];
            }
        }

        private void ActivateDevice(string activateToken)
        {
            var api = new ActivateDeviceAPI();
            api.RegisterCallback((sender, session) => Success(session), (sender, apiError) => Failure(apiError));
            api.Send(activateToken, PushNotificationManager.RetrievedPushToken);
        }

        private void SendSession(string uuid, string salt, bool forceCreate)
        {
            var api = new SessionAPI();
            api.RegisterCallback((sender, session) => Success(session), (sender, apiError) => Failure(apiError));
            api.Send(uuid, salt, PushNotificationManager.RetrievedPushToken, forceCreate);
        }

        private void Success(ImmutableSessionModel session)
        {
            UserManager.Instance.InitWithSession(session);
            if (mSuccessCallback != null)
            {
                mSuccessCallback();
            }
        }

        private void Failure(APIError apiError)
        {
            if (mFailureCallback != null)
            {
                mFailureCallback(apiError);
            }
        }
    }
}
