/*
 * Checks a single card by its unique id through "/cardbox/check". The response body is never read.
 * On success the callback receives the same id that was sent, which is kept in mUqId between Send
 * and OnSucceed.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// カードの進化確認
/// </summary>
public class CardBoxCheckAPI : AppAPI
{
    System.Action<AppAPI, string> mSucceedCallback;
    /// <summary>
    /// This field holds the id from the most recent Send. A second Send before the first response
    /// arrives overwrites it, so both callbacks would report the newer id.
    /// </summary>
    string mUqId;

    public CardBoxCheckAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/cardbox/check";
    }

    //
    // 送信
    //
    public void Send(string uqId)
    {
        mUqId = uqId;
        mRequestData["card_uqid"] = mUqId;
        Send();
    }

    //
    // Callback登録
    //
    public void RegisterCallback(System.Action<AppAPI, string> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // 成功時の処理
    //
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The id is echoed back from the stored field rather than read from the node.
            mSucceedCallback(this, mUqId);
        }
    }

    //
    // 失敗時の処理
    //
    protected override void OnFailure(APIError error)
    {
    }
}
