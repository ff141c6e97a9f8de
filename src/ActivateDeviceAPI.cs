/*
 * Activates a device with an activation token and hands the resulting session to the registered
 * callback. Send adds device details to the base request data and posts to /auth/activatedevice.
 * OnSucceed builds an ImmutableSessionModel from the reply's data node.
 */
using SimpleJSON;
using UnityEngine;
using System;
using EvdeMex.App.ReversiD.Common.Models;

public class ActivateDeviceAPI : AppAPI {

    private Action<AppAPI, ImmutableSessionModel> mSucceedCallback;

    public ActivateDeviceAPI() {
        mPath = "/auth/activatedevice";
        // Lets a reply that calls for a forced app update still reach OnSucceed instead of
        // stopping at AppUpdateEvent.
        mIgnoreAppVersionUpdate = true;
    }

    public void RegisterCallback(Action<AppAPI, ImmutableSessionModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string activateToken, string pushToken) {
        mRequestData["activate_token"] = activateToken;
        mRequestData["device_info"] = SystemInfo.deviceName;
        mRequestData["os_version"] = SystemInfo.operatingSystem;
        mRequestData["model"] = SystemInfo.deviceModel;
        // Optional values are left out of the request entirely when null, so the server never sees
        // the key.
        if (pushToken != null) {
            mRequestData["push_token"] = pushToken;
        }

        string clientRandomSeed = SecureLibPlugin.GetSignature();
        if (clientRandomSeed != null) {
            mRequestData["client_random_seed"] = clientRandomSeed;
        }

        Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            ImmutableSessionModel session = new ImmutableSessionModel(node);
            mSucceedCallback(this, session);
        }
    }

    protected override void OnFailure(APIError error) {
    }

}
