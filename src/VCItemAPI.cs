/*
 * Sends a request whose path is built from a VCItemId, with UseTransaction set. The inherited Send
 * is used as is. On success the reply is wrapped, together with the same id, in an
 * ImmutableVCResultModel for the registered callback.
 */
using System;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class VCItemAPI : AppAPI
{
    private Action<AppAPI, ImmutableVCResultModel> mSucceedCallback = null;
    /// <summary>
    /// Kept so the result model is built with the id this request was made for.
    /// </summary>
    private VCItemId mItemId;

    public VCItemAPI(ImmutableSessionModel session, VCItemId itemId) :
        base(session)
    {
        mItemId = itemId;
        // Example: an id whose ToString() is "Abc" gives the path "/vc/abc".
        mPath = "/vc/" + itemId.ToString().ToLowerInvariant();
        UseTransaction = true;
    }

    public void RegisterCallback(
        Action<AppAPI, ImmutableVCResultModel> succeedCallback,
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
            var data = new ImmutableVCResultModel(mItemId, node);
            mSucceedCallback(this, data);
        }
    }

    protected override void OnFailure(APIError error) { }
}
