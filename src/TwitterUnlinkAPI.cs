/*
 * Removes the Twitter link for the session given to the constructor by posting to the unlink path.
 * It has no Send overload, so callers register callbacks and call the inherited Send. Success is
 * reported without a model.
 */
using UnityEngine;
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

/// <summary>
/// Twitter連携解除API
/// </summary>
public class TwitterUnlinkAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public TwitterUnlinkAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/auth/twitterunlink";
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
            // The reply node is discarded; only the API object is passed to the callback.
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
