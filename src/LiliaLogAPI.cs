/*
 * Logs a LiliaStatusBit to the server, cast to int under lilia_no. The static Send is a
 * fire-and-forget shortcut that builds a fresh instance for each call with no callbacks
 * registered.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using System;

public class LiliaLogAPI : AppAPI {

    private Action<AppAPI>		mSucceedCallback;

    public LiliaLogAPI(ImmutableSessionModel session) : base(session) {

        mPath           = "/member/lilialog";
    }

    public static void Send(ImmutableSessionModel session, LiliaStatusBit bit) {

        // INACTIVE is skipped here and no request is made; the instance Send has no such check and
        // would send it.
        if (bit == LiliaStatusBit.INACTIVE) { return; }

        var api = new LiliaLogAPI(session);
        api.Send(bit);
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #region SEND METHODS

    public void Send(LiliaStatusBit bit) {

        mRequestData["lilia_no"].AsInt	= (int)bit;

        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

		if (mSucceedCallback != null) {
			mSucceedCallback(this);
		}
    }

    protected override void OnFailure(APIError error) {

    }
    #endregion // API_EVENTS
}
