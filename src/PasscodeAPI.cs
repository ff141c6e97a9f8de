/*
 * Requests a passcode from the auth passcode path for the session passed to the constructor. There
 * is no Send overload, so the request holds only what the base class adds. The reply is parsed
 * into an ImmutableDeviceLinkModel, the same model type that the LINE and Twitter link calls
 * return.
 */
using UnityEngine;
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// パスワード発行API
/// </summary>
public class PasscodeAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI, ImmutableDeviceLinkModel> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PasscodeAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/auth/passcode";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableDeviceLinkModel> succeedCallback,
      Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The model is built only when a success callback has been registered.
            var model = new ImmutableDeviceLinkModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
