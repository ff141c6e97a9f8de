/*
 * Registers the final outcome of a battle at "/battle/regist". Send accepts only CLEAR or LOSE,
 * lets the KPI DTO write its special-cell counts, and adds the player's turn count. On success the
 * response is wrapped in an ImmutableBattleResultModel. Any exception thrown by the success
 * callback is redirected to the failure callback.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;

/// <summary>
/// Battle result
/// </summary>
public class BattleResultAPI : AppAPI
{
    System.Action<AppAPI, ImmutableBattleResultModel> mSucceedCallback;

    public BattleResultAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/battle/regist";
        mIgnoreAppVersionUpdate = true;
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, ImmutableBattleResultModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string battleNo, BattleResult result, EvdeMex.App.ReversiD.Battles.Core.Models.BattleKPIDTO battleKPIDTO)
    {
        // WIN and GIVEUP are rejected here, before any request data is written. Those outcomes are
        // reported through the progress request instead.
        if (result != BattleResult.CLEAR && result != BattleResult.LOSE) throw new Exception("invalid parameter");
        mRequestData["battle_no"] = battleNo;
        switch (result)
        {
            case BattleResult.CLEAR:
                mRequestData["result"] = "clear";
                break;
            case BattleResult.LOSE:
                mRequestData["result"] = "lose";
                break;
        }

        // The DTO writes its own fields into mRequestData and is also passed itself as the source.
        // A null DTO throws here, since this request has no null fallback.
        battleKPIDTO.InjectSpecialCellPlacedCount(mRequestData, battleKPIDTO);
        // The turn count is stored as a JSON number via AsInt, unlike the string-encoded integers
        // used by the progress request.
        mRequestData["turn"].AsInt = battleKPIDTO.PlayerTurnCount;

        Send();
    }

    //
    // succeeded
    //
    protected override void OnSucceed(JSONNode data)
    {
        if (mSucceedCallback != null)
        {
            var info = new ImmutableBattleResultModel(data);

            // An exception from the success callback becomes an APIError with UNREGISTER_ERROR and
            // the exception text. If no failure callback is registered, the error is silently
            // swallowed.
            try
            {
                mSucceedCallback(this, info);
            }
            catch (Exception e)
            {
                mFailureCallback?.Invoke(this, new APIError(APIStatus.UNREGISTER_ERROR, e.ToString(), this));
            }
        }
    }

    //
    // failure
    //
    protected override void OnFailure(APIError error)
    {
    }
}
