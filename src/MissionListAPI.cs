/*
 * Fetches the mission list with no extra request fields and wraps the whole reply node in a
 * mission type list model for the success callback.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class MissionListAPI : AppAPI {
    private Action<AppAPI, MutableMissionTypeListModel> mSucceedCallback;

    public MissionListAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/mission/list";
    }

    public void RegisterCallback(Action<AppAPI, MutableMissionTypeListModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node) {
        // The model is built only when a callback is registered, so with no callback the reply is
        // never parsed.
        if (mSucceedCallback != null) {
            MutableMissionTypeListModel missionList = new MutableMissionTypeListModel(node);

            mSucceedCallback(this, missionList);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
