/*
 * Claims a single gift by its id. On success it builds a receive-result model from the reply
 * together with the gift that was sent, so the caller sees which gift was taken.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using System;

// 単体ギフトを受け取る為のAPIを発行するクラス
public class GiftBoxReceiveAPI : AppAPI {

    private Action<AppAPI, ImmutableReceiveGiftModel> mSucceedCallback;

    private IGift   mTargetGift;

    public GiftBoxReceiveAPI(ImmutableSessionModel session) : base(session) {

        mPath = "/giftbox/receive";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableReceiveGiftModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #region SEND METHODS

    public void Send(IGift gift) {

        // Kept until the reply arrives, since OnSucceed passes it into the result model; a later
        // Send on the same instance replaces it.
        mTargetGift = gift;

        mRequestData["gift_id"].AsInt = gift.Id;

        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            var model = new ImmutableReceiveGiftModel(node, mTargetGift);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
