/*
 * Requests reference details for a set of card ids from "/cardbox/referencedetail" and passes an
 * ImmutableReferenceDetailListModel to the success callback. Send copies the ids into a JSON array
 * under "card_id" before sending. Register the callback first, because OnSucceed skips building
 * the model when none is stored.
 */
using System;
using System.Collections.Generic;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class CardBoxReferenceDetailAPI : AppAPI {
    // Reference
    private Action<AppAPI, ImmutableReferenceDetailListModel> mSucceedCallback;

    public CardBoxReferenceDetailAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/cardbox/referencedetail";
        // Sets the inherited mAllowedPlainText flag for this endpoint, as the ranking and
        // reference document requests also do.
        mAllowedPlainText = true;
    }

    public void RegisterCallback(Action<AppAPI, ImmutableReferenceDetailListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// cards must be non-null; ids are sent in list order with duplicates included, and an empty
    /// list sends an empty array.
    /// </summary>
    public void Send(List<string> cards)
    {
        JSONArray array = new JSONArray();
        foreach(var id in cards) {
            array.Add(id);
        }
        mRequestData["card_id"] = array;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            var list = new ImmutableReferenceDetailListModel(node);
            mSucceedCallback(this, list);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
