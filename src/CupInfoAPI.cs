/*
 * Fetches cup information from "/cup/info" and gives the success callback a CupInfoModel built
 * from the reply. No request fields are set here, and nothing but the callbacks is stored between
 * sending and the response.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;

public class CupInfoAPI : AppAPI {
    // get info
    private Action<AppAPI, CupInfoModel> mSucceedCallback;

    public CupInfoAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/cup/info";
    }

    public void RegisterCallback(Action<AppAPI, CupInfoModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // Built only when a success callback is registered.
            var com = new CupInfoModel(node);
            mSucceedCallback(this, com);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
