/*
 * Loads the details of one BW match from "/bwmatch/info". Send puts the match id into the request
 * and starts it. OnSucceed then builds a BWMatchInfoModel from the whole response node and hands
 * it to the registered success callback. If no callback is registered, the response is neither
 * parsed nor delivered.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class BWMatchInfoAPI : AppAPI
{
    System.Action<AppAPI, BWMatchInfoModel> mSucceedCallback;

    public BWMatchInfoAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/bwmatch/info";
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, BWMatchInfoModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // 送信
    //
    public void Send(string bwmatchid)
    {
        // The id is passed through unchanged; no check is made for null or empty values.
        mRequestData["bwmatch_id"] = bwmatchid;

        Send();
    }

    //
    // 成功時の処理
    //
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            var info = new BWMatchInfoModel(node);
            mSucceedCallback(this, info);
        }
    }

    //
    // 失敗時の処理
    //
    protected override void OnFailure(APIError error)
    {
    }
}
