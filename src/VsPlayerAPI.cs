/*
 * Fetches the data for a versus-player battle from "/battle/vsplayer" and delivers it as a
 * VsPlayerModel. Requests go out through the inherited parameterless Send, with no parameters
 * added here.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// Vs player
/// </summary>
public class VsPlayerAPI : AppAPI
{
    System.Action<AppAPI, VsPlayerModel> mSucceedCallback;

    public VsPlayerAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/battle/vsplayer";
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, VsPlayerModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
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
            // The whole response node is passed to the model; no fields are checked here.
            var list = new VsPlayerModel(node);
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
