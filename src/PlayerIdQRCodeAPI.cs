/*
 * Requests a QR code for the player id at a given size and passes the reply to the success
 * callback as an ImmutablePlayerIdQRCodeModel.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;
using System;
using UnityEngine;
using UnityEngine.Events;

public class PlayerIdQRCodeAPI : AppAPI {

    private Action<AppAPI, ImmutablePlayerIdQRCodeModel> mSucceedCallback;

    public PlayerIdQRCodeAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/member/playeridqrcode";
    }

    #region SEND METHODS

    public void Send(int length) {
        // A zero or negative size returns here, so no request is made and no callback runs.
        if (length <= 0) {
            return;
        }
        // Sent as a decimal string rather than a JSON number, e.g. 256 becomes "256".
        mRequestData["size"] = length.ToString();

        this.Send();
    }

	public void RegisterCallback(Action<AppAPI, ImmutablePlayerIdQRCodeModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            var model = new ImmutablePlayerIdQRCodeModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
