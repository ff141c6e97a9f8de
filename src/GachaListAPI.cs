/*
 * Fetches the gacha list and, when a success callback is registered, wraps the response in a new
 * MutableGachaListModel for it; no request fields are set, so callers use the inherited Send.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;

using System;

public class GachaListAPI : AppAPI {

    private Action<AppAPI, MutableGachaListModel> mSucceedCallback;

    public GachaListAPI(ImmutableSessionModel session) : base(session) {

        mPath = "/gacha/list";
        // This is the only request in this set that turns on the inherited mAllowedPlainText flag.
        mAllowedPlainText = true;
    }

    public void RegisterCallback(Action<AppAPI, MutableGachaListModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            var model = new MutableGachaListModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
