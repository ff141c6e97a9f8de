/*
 * Fetches the Othelloto grade list and, when a success callback is registered, wraps the reply in
 * an OthellotoGradeListModel for it. No request fields are set, so the inherited Send is called
 * directly.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;

using System;

public class OthellotoListAPI : AppAPI {

    private Action<AppAPI, OthellotoGradeListModel> mSucceedCallback;

    public OthellotoListAPI(ImmutableSessionModel session) : base(session) {

        mPath = "/othelloto/list";
    }

    public void RegisterCallback(Action<AppAPI, OthellotoGradeListModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            var model = new OthellotoGradeListModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
