/*
 * Fetches static data from the common static-data path and passes the raw JSON reply to the
 * success callback. The constructor sets mRequireSession to false, and it sets mAllowedPlainText
 * to true for every request. Callers register callbacks and then call the inherited Send, because
 * this class adds no request fields.
 */
using System;
using UnityEngine;
using SimpleJSON;
using EvdeMex.App.ReversiD.Utils;

/// <summary>
/// 静的データ取得API
/// </summary>
public class GetStaticDataAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI, JSONNode> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GetStaticDataAPI()
    {
        mPath = "/common/getstaticdata";
        mRequireSession = false; 
        mAllowedPlainText = true; //一律許可 
    }

    public void RegisterCallback(Action<AppAPI, JSONNode> succeedCallback,
      Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        // When no callback is set, the reply is dropped.
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this, node);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
