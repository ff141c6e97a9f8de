/*
 * Sells a list of cards through "/cardbox/sale" and passes the server's reply, wrapped in an
 * ImmutableDistRewardsModel, to the success callback. Only each card's unique id is sent, in the
 * array "card_uqid". No card state is kept between Send and OnSucceed.
 */
using System;
using System.Collections.Generic;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;

public class CardBoxSaleAPI : AppAPI {
    // Base Card Sale
    private Action<AppAPI, ImmutableDistRewardsModel> mSucceedCallback;

    public CardBoxSaleAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/cardbox/sale";
    }

    /// <summary>
    /// list must be non-null; cards are sent in list order, and an empty list sends an empty array.
    /// </summary>
    public void Send(List<ImmutableCardModel> list)
    {
        JSONArray array = new JSONArray();
        foreach(var model in list) {
            array.Add(model.UqId);
        }
        mRequestData["card_uqid"] = array;
        Send();
    }

    public void RegisterCallback(Action<AppAPI, ImmutableDistRewardsModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // CustomBattleCreateAPI builds the same reward model type from its reply.
            var results = new ImmutableDistRewardsModel(node);
            mSucceedCallback(this, results);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
