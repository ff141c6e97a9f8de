/*
 * Fetches the list of battle helpers from "/battle/helper" and delivers it as a
 * BattleHelperListModel. There is no Send overload with parameters. Callers use the inherited
 * parameterless Send, so the request carries only what the base class and mRequestData already
 * hold.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class BattleHelperAPI : AppAPI
{
    System.Action<AppAPI, BattleHelperListModel> mSucceedCallback;

    public BattleHelperAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/battle/helper";
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, BattleHelperListModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // succeeded
    //
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The helper list is parsed only when a success callback exists.
            var list = new BattleHelperListModel(node);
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
