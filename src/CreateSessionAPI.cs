/*
 * Asks the server's debug create-session path for a new session for a given user id and hands the
 * reply to the caller as an ImmutableSessionModel. Callers call RegisterCallback first and then
 * Send, which fills mRequestData with the request fields and ends by calling the base Send.
 */
using UnityEngine;
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

/// <summary>
/// セッション発行API
/// </summary>
public class CreateSessionAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI, ImmutableSessionModel> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CreateSessionAPI()
    {
        mPath = "/debug/createsession";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableSessionModel> succeedCallback,
      Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(long userId, string pushToken, long expireMinites = 1440L)
    {
        // The user id and the expiry are both sent as decimal strings, so the user id 42 with the
        // default expiry goes out as "42" and "1440".
        mRequestData["user_id"] = userId.ToString();
        mRequestData["os_version"] = SystemInfo.operatingSystem;
        mRequestData["model"] = SystemInfo.deviceModel;
        // When the push token is null, the key is left out of the request instead of being sent
        // with a null value.
        if (pushToken != null){
            mRequestData["push_token"] = pushToken;
        }
        mRequestData["expire_minites"] = expireMinites.ToString();

        // The client seed is added only when SecureLibPlugin returns a non-null value.
        var clientRandomSeed = SecureLibPlugin.GetSignature();
        if (clientRandomSeed != null){ mRequestData["client_random_seed"] = clientRandomSeed; }
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        // With no success callback registered, the reply is never parsed into a model.
        if (mSucceedCallback != null)
        {
            var model = new ImmutableSessionModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
