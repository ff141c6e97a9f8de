/*
 * Fetches quest battle data from "/battle/quest" and delivers the response as a QuestModel. It has
 * no Send overload of its own, so the request is sent through the inherited parameterless Send.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// Quest Battle
/// </summary>
public class QuestAPI : AppAPI
{
    System.Action<AppAPI, QuestModel> mSucceedCallback;

    public QuestAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/battle/quest";
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, QuestModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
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
            // The model is built only when someone is registered to receive it.
            var list = new QuestModel(node);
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
