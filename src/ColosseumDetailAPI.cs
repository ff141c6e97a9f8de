/*
 * Fetches the details of a colosseum by id from "/battle/colosseumdetail". The response is built
 * through the BattleAreaModel.Create factory rather than a constructor, and the resulting model is
 * handed to the success callback.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// Colosseum detail
/// </summary>
public class ColosseumDetailAPI : AppAPI
{
    System.Action<AppAPI, BattleAreaModel> mSucceedCallback;

    public ColosseumDetailAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/battle/colosseumdetail";
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, BattleAreaModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // Send
    //
    public void Send(string colosseumId)
    {
        mRequestData["colosseum_id"] = colosseumId;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // Create may return a subtype of BattleAreaModel. The tower request relies on this
            // when it casts the result.
            var info = BattleAreaModel.Create(node);
            mSucceedCallback(this, info);
        }
    }

    //
    // failure
    //
    protected override void OnFailure(APIError error)
    {
    }
}
