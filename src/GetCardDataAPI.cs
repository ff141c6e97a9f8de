/*
 * Fetches card master data from the common card-data path and wraps the reply in a CardMasterModel
 * before calling the success callback. Unlike its sibling common-path calls, the constructor
 * leaves mRequireSession at the base class default and sets only mAllowedPlainText and the path.
 * Callers register callbacks and then call the inherited Send.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;

/// <summary>
/// カードデータ取得API
/// </summary>
public class GetCardDataAPI : AppAPI
{
    /// <summary>
    /// 成功時のcallback
    /// </summary>
    private Action<AppAPI, CardMasterModel> mSucceedCallback;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GetCardDataAPI()
    {
        mAllowedPlainText = true;
        mPath = "/common/getcarddata";
    }

    /// <summary>
    /// コールバックを登録する
    /// </summary>
    public void RegisterCallback(Action<AppAPI, CardMasterModel> succeedCallback,
      Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The whole reply node is handed to CardMasterModel, so parsing happens only when
            // someone is listening.
            var model = new CardMasterModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
