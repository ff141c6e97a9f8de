/*
 * Claims all gifts at once, optionally excluding one type, and hands the caller a receive-result
 * model built from the reply with no single target gift.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using System;

// ギフトを全て受け取るAPIを発行するクラス
public class GiftBoxReceiveAllAPI : AppAPI {

    private Action<AppAPI, ImmutableReceiveGiftModel> mSucceedCallback;

    public GiftBoxReceiveAllAPI(ImmutableSessionModel session) : base(session) {

        mPath = "/giftbox/receiveall";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableReceiveGiftModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #region SEND METHODS

    public void Send(string excludeType, int count) {

        // With a null excludeType the exclude key is not written, and only count is added.
        if (excludeType != null) {
            mRequestData["exclude"] = excludeType;
        }

        mRequestData["count"].AsInt = count;

        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            // Null is passed as the gift because this request covers many gifts rather than one.
            var model = new ImmutableReceiveGiftModel(node, null);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
