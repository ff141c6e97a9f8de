/*
 * Turns notification on or off for one card id and returns a status model built from the reply.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class NotificationSetNotificationAPI : AppAPI {
    private Action<AppAPI, NotificationStatusModel> mSucceedCallback;

    public NotificationSetNotificationAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/notification/setnotification";
    }

    public void RegisterCallback(Action<AppAPI, NotificationStatusModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string cardId, bool enabled) {
        mRequestData["card_id"] = cardId;
        // The flag is written through AsBool under the notification key, next to card_id.
        mRequestData["notification"].AsBool = enabled;
        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        // The status model is built only when a callback is registered.
        if (mSucceedCallback != null) {
            NotificationStatusModel result = new NotificationStatusModel(node);
            mSucceedCallback(this, result);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
