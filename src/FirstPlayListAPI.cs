/*
 * Fetches the list of first-play battle areas from "/battle/firstplaylist" and delivers it as a
 * BattleAreaListModel. Requests go out through the inherited parameterless Send, because no
 * overload with parameters exists.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// First play list area
/// </summary>
public class FirstPlayListAPI : AppAPI
{
    System.Action<AppAPI, BattleAreaListModel> mSucceedCallback;

    public FirstPlayListAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/battle/firstplaylist";
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, BattleAreaListModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // SUCCEED
    //
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The whole response node is handed to the list model; nothing is picked out here.
            var list = new BattleAreaListModel(node);
            mSucceedCallback(this, list);
        }
    }

    //
    // failure
    //
    protected override void OnFailure(APIError error)
    {
    }
}
