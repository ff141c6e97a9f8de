/*
 * Fetches the vc balance with no request fields and reports the paid and free counts to the
 * callback as two integers.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

public class VCBalanceAPI : AppAPI {
    private Action<AppAPI, int, int> mSucceedCallback;

    public VCBalanceAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/member/vcbalance";
    }

    public void RegisterCallback(Action<AppAPI, int, int> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            // A missing count falls back to 0, so a reply with only vc_count_paid 30 reports paid
            // 30 and free 0.
            int paid = (node["vc_count_paid"] != null) ? node["vc_count_paid"].AsInt : 0;
            int free = (node["vc_count_free"] != null) ? node["vc_count_free"].AsInt : 0;

            mSucceedCallback(this, paid, free);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
