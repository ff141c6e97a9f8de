/*
 * Requests a card evolution from the server endpoint "/cardbox/evolution" and hands the outcome to
 * a registered callback. Register the callback before calling Send, because OnSucceed reports
 * nothing when no success callback is stored. Send records the base card in mCard, fills the
 * inherited request data and sends the request. OnSucceed later pairs that same card with the
 * response to build the result model.
 */
using System;
using System.Collections.Generic;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class CardBoxEvolutionAPI : AppAPI {
    // Base Card Evolution
    private Action<AppAPI, ImmutableCardModel, ImmutableEvolutionResultModel> mSucceedCallback;
    /// <summary>
    /// Kept from Send so that OnSucceed can pass the base card along with the result; a second Send
    /// before the first response arrives replaces it.
    /// </summary>
    private ImmutableCardModel mCard;

    public CardBoxEvolutionAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/cardbox/evolution";
    }

    public void Send(ImmutableCardModel card, string evolutionCardId, List<string> materialCardUqIds)
    {
        mCard = card;
        mRequestData["base_card_uqid"] = mCard.UqId;
        mRequestData["evolution_card_id"] = evolutionCardId;
        JSONArray uqIds = new JSONArray();
        // A null material list still sends an empty array under "material_card_uqid", so the key
        // is present in every request.
        if (materialCardUqIds != null)
            materialCardUqIds.ForEach(id=>uqIds.Add(id));
        mRequestData["material_card_uqid"] = uqIds;

        Send();
    }

    public void RegisterCallback(Action<AppAPI, ImmutableCardModel, ImmutableEvolutionResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The result model gets both the stored base card and the reply node.
            var result = new ImmutableEvolutionResultModel(mCard, node);
            mSucceedCallback(this, mCard, result);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
