/*
 * Fetches news from the common get-news path and hands the raw JSON node straight to the
 * registered success callback. The constructor turns off mRequireSession and turns on
 * mAllowedPlainText. The class defines no Send overload, so the request carries only what the base
 * class adds.
 */
using UnityEngine;
using System;
using SimpleJSON;

/// <summary>
/// ニュース取得API
/// </summary>
public class GetNewsAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI, JSONNode> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GetNewsAPI()
    {
        mPath = "/common/getnews";
        mRequireSession = false;
        mAllowedPlainText = true;
    }

    public void RegisterCallback(Action<AppAPI, JSONNode> succeedCallback,
      Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        // The callback receives the same node the base class passed in.
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this, node);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
