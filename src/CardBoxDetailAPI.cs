/*
 * Fetches the details of one card from "/cardbox/detail". Send keeps the MutableCardModel it was
 * given and sends that card's UqId. OnSucceed combines the response with the kept card into a
 * CardDetailModel.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// Card detail
/// </summary>
public class CardBoxDetailAPI : AppAPI
{
    System.Action<AppAPI, CardDetailModel> mSucceedCallback;
    /// <summary>
    /// The card is kept so that the detail model can be built from the response plus the caller's
    /// card. It is overwritten by each Send.
    /// </summary>
    MutableCardModel mCard;

    public CardBoxDetailAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/cardbox/detail";
    }

    //
    // 送信
    //
    public void Send(MutableCardModel card)
    {
        mCard = card;
        // A null card throws here, before any request is sent.
        mRequestData["card_uqid"] = mCard.UqId;
        Send();
    }

    //
    // Callback登録
    //
    public void RegisterCallback(System.Action<AppAPI, CardDetailModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // 成功時の処理
    //
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The same MutableCardModel instance the caller passed in is handed to the model.
            var card = new CardDetailModel(node, mCard);
            mSucceedCallback(this, card);
        }
    }

    //
    // 失敗時の処理
    //
    protected override void OnFailure(APIError error)
    {
    }
}
