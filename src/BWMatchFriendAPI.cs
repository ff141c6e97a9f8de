/*
 * Fetches the friends shown for one BW match team from "/bwmatch/friend". Callers register the
 * callbacks first and then call Send with a match id and a team. That call fills mRequestData and
 * hands off to the inherited parameterless Send. When the base class reports success, OnSucceed
 * reads the "friend" list from the response and passes it, as a UserListModel, to the success
 * callback.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class BWMatchFriendAPI : AppAPI
{
    System.Action<AppAPI, UserListModel<FriendModel>> mSucceedCallback;

    public BWMatchFriendAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/bwmatch/friend";
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, UserListModel<FriendModel>> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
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
        // The team is sent as the enum member's name in lower case, not as its number, so renaming
        // a BWMatchTeam member changes what the server receives.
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
            // The response is only parsed when a success callback is registered; otherwise the
            // result is dropped.
            var list = new UserListModel<FriendModel>(node, "friend");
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
