/*
 * Joins the player to one team of a BW match through "/bwmatch/join". Send writes the match id and
 * the team, then starts the request. On success the response body is ignored entirely, and the
 * callback only receives the API object itself.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// BWマッチの参加API
/// </summary>
public class BWMatchJoinAPI : AppAPI
{
    System.Action<AppAPI> mSucceedCallback;

    public BWMatchJoinAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/bwmatch/join";
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // 送信
    //
    public void Send(string bwmatchid, BWMatchTeam team)
    {
        mRequestData["bwmatch_id"] = bwmatchid;
        // Same lower-cased enum-name encoding as the friend request, so both endpoints receive the
        // team in the same form.
        mRequestData["team"] = team.ToString().ToLowerInvariant();

        Send();
    }

    //
    // 成功時の処理
    //
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // Nothing from the node is read; success is signalled by the call alone.
            mSucceedCallback(this);
        }
    }

    //
    // 失敗時の処理
    //
    protected override void OnFailure(APIError error)
    {
    }
}
