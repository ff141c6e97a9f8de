/*
 * Sends a new player token to the auth token-update path for the session given to the constructor.
 * Send puts the single sakasho_player_token field into mRequestData and calls the base Send.
 * Success is reported to the callback without any model, because the reply body is not read.
 */
using UnityEngine;
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

/// <summary>
/// さかしょートークン更新API
/// </summary>
public class UpdateSakashoTokenAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public UpdateSakashoTokenAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/auth/updatesakashotoken";
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback,
      Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(String sakashoPlayerToken)
    {
        // The token is sent as given; a null value is not filtered here.
        mRequestData["sakasho_player_token"] = sakashoPlayerToken;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // Only the API object is passed, so the caller learns of success but gets no data
            // back.
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
