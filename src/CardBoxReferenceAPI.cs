/*
 * Fetches card reference data from "/cardbox/reference" and passes a CardBoxReferenceModel built
 * from the reply to the success callback. The class adds no Send overload and sets no request
 * fields, so requests go out through the inherited Send.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class CardBoxReferenceAPI : AppAPI {
    // Reference
    private Action<AppAPI, CardBoxReferenceModel> mSucceedCallback;

    public CardBoxReferenceAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/cardbox/reference";
    }

    public void RegisterCallback(Action<AppAPI, CardBoxReferenceModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// Nothing is built when no success callback is registered.
    /// </summary>
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            var list = new CardBoxReferenceModel(node);
            mSucceedCallback(this, list);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
