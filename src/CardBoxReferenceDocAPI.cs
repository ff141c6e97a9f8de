/*
 * Fetches the document text for one card id from "/cardbox/referencedoc" and gives the callback a
 * plain string rather than a model. Send puts the id under "card_id", and OnSucceed reads the
 * "document" field of the reply.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class CardBoxReferenceDocAPI : AppAPI {
    // Reference
    private Action<AppAPI, string> mSucceedCallback;
    private string mFlavorText;

    /// <summary>
    /// Built without a session model, through the base's parameterless constructor, unlike the
    /// other card box requests.
    /// </summary>
    public CardBoxReferenceDocAPI() : base() {
        mPath = "/cardbox/referencedoc";
        mAllowedPlainText = true;
    }

    public void Send(string cardId)
    {
        mRequestData["card_id"] = cardId;
        Send();
    }

    public void RegisterCallback(Action<AppAPI, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // string.Empty is passed to ParseJSONValue as the fallback value for the "document"
            // key.
            string text = AppModel.ParseJSONValue(node, "document", string.Empty);
            mSucceedCallback(this, text);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
