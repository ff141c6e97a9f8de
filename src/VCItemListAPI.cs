/*
 * Requests "/vc/itemlist" with the given session and no extra parameters, using the inherited
 * Send. On success it wraps the reply in an ImmutableVCItemListModel and hands it to the
 * registered callback; VCItemListAPICache is one caller.
 */
using System;

using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class VCItemListAPI : AppAPI
{
    private Action<AppAPI, ImmutableVCItemListModel> mSucceedCallback = null;

    public VCItemListAPI(ImmutableSessionModel session) :
        base(session)
    {
        mPath = "/vc/itemlist";
    }

    public void RegisterCallback(
        Action<AppAPI, ImmutableVCItemListModel> succeedCallback,
        Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The model is built only when a success callback is registered.
            var data = new ImmutableVCItemListModel(node);
            mSucceedCallback(this, data);
        }
    }

    protected override void OnFailure(APIError error) { }
}
