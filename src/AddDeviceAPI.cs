/*
 * Registers a device with one of several kinds of credential and hands the reply's activate_token
 * to the success callback. Each SendWith method writes its own keys into the shared request data
 * and posts to /auth/adddevice. The returned value uses the same activate_token key that
 * ActivateDeviceAPI.Send posts.
 */
using SimpleJSON;
using UnityEngine;
using System;
using EvdeMex.App.ReversiD.Common.Models;

public class AddDeviceAPI : AppAPI {

    private Action<AppAPI, string> mSucceedCallback;

    public AddDeviceAPI() {
        mPath = "/auth/adddevice";
        mIgnoreAppVersionUpdate = true;
    }

    public void RegisterCallback(Action<AppAPI, string> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// Keys written by earlier SendWith calls stay in mRequestData, so use one credential method
    /// per instance.
    /// </summary>
    public void SendWithICan(string icanToken) {
        mRequestData["ican_token"] = icanToken;
        Send();
    }

    public void SendWithFacebook(string facebookToken) {
        mRequestData["facebook_token"] = facebookToken;
        Send();
    }

    public void SendWithPasscode(string userId, string passcode) {
        mRequestData["user_id"] = userId;
        mRequestData["passcode"] = passcode;
        Send();
    }

    public void SendWithTwitter(string twitterToken, string twitterTokenSecret) {
        mRequestData["twitter_token"] = twitterToken;
        mRequestData["twitter_token_secret"] = twitterTokenSecret;
        Send();
    }

    public void SendWithLINE(string lineAccessToken) {
        mRequestData["line_access_token"] = lineAccessToken;
        Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            // A reply without activate_token yields an empty string, not null.
            string at = AppModel.ParseJSONValue(node, "activate_token", string.Empty);
            mSucceedCallback(this, at);
        }
    }

    protected override void OnFailure(APIError error) {
    }
}
