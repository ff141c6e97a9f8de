/*
 * Starts a battle through "/battle/start". The request is built from an IBattleEnv plus deck and
 * team totals. The environment injects its own request fields first, and the remaining values are
 * then written on top of them. UseTransaction is turned on for this request. A successful response
 * is delivered as an ImmutableBattleStartModel.
 */
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

/// <summary>
/// Battle start
/// </summary>
public class BattleStartAPI : AppAPI
{
    System.Action<AppAPI, ImmutableBattleStartModel> mSucceedCallback;

    public BattleStartAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/battle/start";
        UseTransaction = true;
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, ImmutableBattleStartModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // Send
    //
    public void Send(
        IBattleEnv battleEnv,
        int deckNo,
        int totalHP,
        int totalAttack,
        double asset_last_modified)
    {
        // The environment writes first, so any key it sets that matches one assigned below is
        // overwritten by the value assigned below.
        battleEnv.Inject_BattleStartAPI_In(mRequestData);

        mRequestData["deck_no"] = deckNo.ToString();
        // The totals and the asset timestamp are stored as JSON numbers, while deck_no is sent as
        // a string.
        mRequestData["total_hp"].AsInt = totalHP;
        mRequestData["total_attack"].AsInt = totalAttack;
        mRequestData["asset_last_modified"].AsDouble = asset_last_modified;

        Send();
    }

    //
    // result
    //
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            var info = new ImmutableBattleStartModel(node);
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
