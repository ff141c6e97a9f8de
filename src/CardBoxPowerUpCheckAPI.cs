/*
 * Asks "/cardbox/powerupcheck" about powering up the card whose id is given and passes an
 * ImmutablePowerUpCheckModel to the success callback. Send stores the id and sends it as
 * "base_card_id". OnSucceed hands that stored id to the model together with the response, so the
 * id comes from the latest Send.
 */
using System;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class CardBoxPowerUpCheckAPI : AppAPI
{
    // Power Up Check
    private Action<AppAPI, ImmutablePowerUpCheckModel> mSucceedCallback;
    private string mBaseCardId;

    public CardBoxPowerUpCheckAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/cardbox/powerupcheck";
    }

    public void Send(string baseCardId)
    {
        mBaseCardId = baseCardId;
        mRequestData["base_card_id"] = mBaseCardId;
        Send();
    }

    public void RegisterCallback(Action<AppAPI, ImmutablePowerUpCheckModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The model receives the id saved by Send, not one read from the response.
            var model = new ImmutablePowerUpCheckModel(mBaseCardId, node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
