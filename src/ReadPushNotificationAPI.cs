/*
 * Tells the server a push notification was read by sending its push_id; there are no callbacks,
 * and the reply is ignored.
 */
using EvdeMex.App.ReversiD.Common.Models;

public class ReadPushNotificationAPI : AppAPI {

    public ReadPushNotificationAPI(ImmutableSessionModel session) : base(session) {

        mIgnoreAppAPIEvent = true;
        mPath = "/member/readpush";
    }

    #region SEND METHODS

    public void Send(string push_id) {
        // A null or empty id returns without sending any request.
        if (string.IsNullOrEmpty(push_id)) {
            return;
        }
        mRequestData["push_id"] = push_id;

        base.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode data) {
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
