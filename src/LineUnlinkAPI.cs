/*
 * Removes the LINE link for the session given to the constructor by posting to the unlink path. It
 * adds no request fields and has no Send overload, so callers register callbacks and call the
 * inherited Send.
 */
using UnityEngine;
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

/// <summary>
/// デバイス引継ぎ解除API
/// </summary>
public class LineUnlinkAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public LineUnlinkAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/auth/lineunlink";
    }

    /// <summary>
    /// コールバックを登録する
    /// </summary>
    public void RegisterCallback(Action<AppAPI> succeedCallback,
      Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The reply body is ignored; success is reported with only the API object, because the
            // callback takes no model.
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
