/*
 * Fetches the data for a versus-CPU battle from "/battle/vscpu" and delivers it as a VsCpuModel.
 * Requests go out through the inherited parameterless Send, with no parameters added here.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// Vs CPU
/// </summary>
public class VsCpuAPI : AppAPI
{
    System.Action<AppAPI, VsCpuModel> mSucceedCallback;

    public VsCpuAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/battle/vscpu";
    }

    //
    // Set Callback
    //
    public void RegisterCallback(System.Action<AppAPI, VsCpuModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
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
            // Parsing happens only when a success callback is registered.
            var list = new VsCpuModel(node);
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
