/*
 * Fetches custom battle information from "/custombattle/info" and passes a CustomBattleInfoModel
 * built from the reply to the success callback. No request fields are set here, and the callback
 * is called only when one has been registered.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class CustomBattleInfoAPI : AppAPI {
    // get info for battlelist
    private Action<AppAPI, CustomBattleInfoModel> mSucceedCallback;

    public CustomBattleInfoAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/custombattle/info";
    }

    public void RegisterCallback(Action<AppAPI, CustomBattleInfoModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The entire reply node is handed to the model.
            var com = new CustomBattleInfoModel(node);
            mSucceedCallback(this, com);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
