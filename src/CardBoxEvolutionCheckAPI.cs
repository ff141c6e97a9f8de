/*
 * Asks the server endpoint "/cardbox/evolutioncheck" about evolving one base card and returns a
 * MutableEvolutionCheckModel built from the reply. Send stores the card so that OnSucceed can
 * return it next to the model. Register the success callback first, because OnSucceed does nothing
 * without it.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class CardBoxEvolutionCheckAPI : AppAPI {
    // Base Card Evolution
    private Action<AppAPI, ImmutableCardModel, MutableEvolutionCheckModel> mSucceedCallback;
    /// <summary>
    /// Set by Send and read by OnSucceed; only the card's UqId goes to the server.
    /// </summary>
    private ImmutableCardModel mCard;

    public CardBoxEvolutionCheckAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/cardbox/evolutioncheck";
    }

    public void Send(ImmutableCardModel card)
    {
        mCard = card;
        mRequestData["base_card_uqid"] = mCard.UqId;
        Send();
    }

    public void RegisterCallback(Action<AppAPI, ImmutableCardModel, MutableEvolutionCheckModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The model is built from the response alone, and the card is passed to the callback
            // separately.
            var model = new MutableEvolutionCheckModel(node);
            mSucceedCallback(this, mCard, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
