/*
 * Records a page transition from callFrom to callTo; there are no callbacks, and success is
 * ignored.
 */
using EvdeMex.App.ReversiD.Common.Models;

public class PageViewAPI : AppAPI {

    public PageViewAPI(ImmutableSessionModel session) : base(session) {

        mIgnoreAppAPIEvent = true;
        mPath = "/member/pageview";
    }

    #region SEND METHODS

    public void Send(string callFrom,string callTo) {
        // A null callFrom leaves call_from out of the request, while a null callTo is sent as
        // "unknown", so call_to is always present.
        if (callFrom != null) {
            mRequestData["call_from"] = callFrom;
        }
        if (callTo == null) {
            callTo = "unknown";
        }
        mRequestData["call_to"] = callTo;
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
