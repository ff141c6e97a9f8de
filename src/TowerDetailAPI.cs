/*
 * Fetches the tower area for a given season from "/battle/towerdetail". It parses through the
 * shared BattleAreaModel.Create factory and then narrows the result to TowerAreaModel before
 * handing it to the callback.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// Tower detail
/// </summary>
public class TowerDetailAPI : AppAPI
{
    System.Action<AppAPI, TowerAreaModel> mSucceedCallback;

    public TowerDetailAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/battle/towerdetail";
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, TowerAreaModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // Send
    //
    public void Send(string towerSeason)
    {
        // The season is forwarded as an opaque string, with no validation.
        mRequestData["tower_season"] = towerSeason;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The as cast yields null if Create returns a different BattleAreaModel subtype, so
            // the callback can receive null instead of an exception.
            var info = BattleAreaModel.Create(node) as TowerAreaModel;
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
