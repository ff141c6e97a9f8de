/*
 * Cancels one custom battle through "/custombattle/cancel" and hands a
 * CustomBattleCancelResultModel built from the reply to the success callback. The battle id is not
 * kept, so the callback must get any id it needs from the model or from the caller.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class CustomBattleCancelAPI : AppAPI {
    // cancel custom battle
    private Action<AppAPI, CustomBattleCancelResultModel> mSucceedCallback;

    public CustomBattleCancelAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/custombattle/cancel";
    }

    public void RegisterCallback(Action<AppAPI, CustomBattleCancelResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// battleId is sent under "custom_battle_id" exactly as given.
    /// </summary>
    public void Send(string battleId) {
        mRequestData["custom_battle_id"] = battleId;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            var list = new CustomBattleCancelResultModel(node);
            mSucceedCallback(this, list);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
