/*
 * Links the current device to a LINE account. It is built with an ImmutableSessionModel, which
 * goes to the base constructor. Send puts the LINE access token and a force_update flag into
 * mRequestData and calls the base Send. A successful reply is parsed into an
 * ImmutableDeviceLinkModel for the callback.
 */
using UnityEngine;
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// デバイス引継ぎAPI
/// </summary>
public class LineLinkAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI, ImmutableDeviceLinkModel> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public LineLinkAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/auth/linelink";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableDeviceLinkModel> succeedCallback,
      Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(String lineAccessToken, bool forceUpdate = true)
    {
        // The token is stored as given; a null token is not screened out here, unlike the optional
        // push token in the session calls.
        mRequestData["line_access_token"] = lineAccessToken;
        // force_update is written through AsBool, so it goes out as a JSON boolean rather than a
        // string; it defaults to true.
        mRequestData["force_update"].AsBool = forceUpdate;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The model is built only when a success callback exists.
            var model = new ImmutableDeviceLinkModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
