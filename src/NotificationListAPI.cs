/*
 * Fetches the notification list with no request fields and passes the whole reply, wrapped in a
 * list model, to the success callback.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class NotificationListAPI : AppAPI {
    private Action<AppAPI, NotificationListModel> mSucceedCallback;

    public NotificationListAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/notification/list";
    }

    public void RegisterCallback(Action<AppAPI, NotificationListModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node) {
        // With no callback registered the list model is never built.
        if (mSucceedCallback != null) {
            NotificationListModel listModel = new NotificationListModel(node);
            mSucceedCallback(this, listModel);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
