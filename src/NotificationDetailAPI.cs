/*
 * Requests the notification detail for one card id and wraps the reply in a detail model for the
 * success callback.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class NotificationDetailAPI : AppAPI {
    private Action<AppAPI, NotificationDetailModel> mSucceedCallback;

    public NotificationDetailAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/notification/detail";
    }

    public void RegisterCallback(Action<AppAPI, NotificationDetailModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string cardId) {
        // The card id goes out unchanged as the card_id field.
        mRequestData["card_id"] = cardId;
        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        // The reply is parsed only when a callback is registered.
        if (mSucceedCallback != null) {
            NotificationDetailModel detail = new NotificationDetailModel(node);
            mSucceedCallback(this, detail);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
