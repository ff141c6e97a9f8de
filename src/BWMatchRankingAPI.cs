/*
 * Requests the top ranking of a BW match from "/bwmatch/ranking". The caller supplies a match id
 * and a free-form ranking type string. The whole response node is wrapped in a
 * BWMatchRankingListModel for the success callback.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// BWマッチ上位ランキングAPI
/// </summary>
public class BWMatchRankingAPI : AppAPI
{
    System.Action<AppAPI, BWMatchRankingListModel> mSucceedCallback;

    public BWMatchRankingAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/bwmatch/ranking";
        // Unlike the other BW match requests here, this one also sets mAllowedPlainText, a flag
        // that the base class reads.
        mAllowedPlainText = true;
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, BWMatchRankingListModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // 送信
    //
    public void Send(string bwmatchid, string type)
    {
        mRequestData["bwmatch_id"] = bwmatchid;
        // The type string is forwarded as given, with no validation against known ranking kinds.
        mRequestData["type"] = type;

        Send();
    }

    //
    // 成功時の処理
    //
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            var list = new BWMatchRankingListModel(node);
            mSucceedCallback(this, list);
        }
    }

    //
    // 失敗時の処理
    //
    protected override void OnFailure(APIError error)
    {
    }
}
