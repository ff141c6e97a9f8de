/*
 * Asks the auth uuid path for a uuid tied to a user id and player token, and parses the reply into
 * an ImmutableSessionModel. Send fills mRequestData with the ids, device name, OS version and
 * model, an optional push token and an optional client seed, and then calls the base Send. The
 * constructor also sets mIgnoreAppVersionUpdate, as SessionAPI does.
 */
using UnityEngine;
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

/// <summary>
/// uuid取得API
/// </summary>
public class UuidAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI, ImmutableSessionModel> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public UuidAPI()
    {
        mPath = "/auth/uuid";
        mIgnoreAppVersionUpdate = true;
    }

    public void RegisterCallback(Action<AppAPI, ImmutableSessionModel> succeedCallback,
      Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(String userId, String sakashoPlayerToken, String pushToken)
    {
        // The user id is sent as the string passed in, unlike CreateSessionAPI, which converts a
        // long.
        mRequestData["user_id"] = userId;
        mRequestData["sakasho_player_token"] = sakashoPlayerToken;
        // device_info comes from SystemInfo.deviceName, while model comes separately from
        // SystemInfo.deviceModel.
        mRequestData["device_info"] = SystemInfo.deviceName;
        mRequestData["os_version"] = SystemInfo.operatingSystem;
        mRequestData["model"] = SystemInfo.deviceModel;
        // A null push token leaves the key out of the request.
        if(pushToken != null){
            mRequestData["push_token"] = pushToken;
        }
        var clientRandomSeed = SecureLibPlugin.GetSignature();
        // The seed key is added only when SecureLibPlugin returns a non-null value.
        if (clientRandomSeed != null){ mRequestData["client_random_seed"] = clientRandomSeed; }
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The model is built only when a success callback has been registered.
            var model = new ImmutableSessionModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
