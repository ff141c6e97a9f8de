/*
 * Fetches asset update data from the common asset-update path and passes the raw JSON reply,
 * unparsed, to the success callback. The constructor sets mRequireSession to false and
 * mAllowedPlainText to true. Because the class adds no Send overload of its own, callers register
 * callbacks and then call the inherited Send.
 */
using UnityEngine;
using System;
using SimpleJSON;

/// <summary>
/// アセットアップデート情報取得API
/// </summary>
public class GetAssetUpdateAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI, JSONNode> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GetAssetUpdateAPI()
    {
        mPath = "/common/getassetupdate";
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
        // The node is passed on as received; callers read the fields themselves.
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this, node);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }

}
