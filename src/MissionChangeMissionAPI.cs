/*
 * Asks the server to replace a mission and hands the caller the mission it sends back. Send stores
 * the mission and puts its lowercased type and its id into the request. When OnSucceed runs, it
 * builds a mutable mission model from the reply's mission entry and takes type and group from the
 * stored mission.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class MissionChangeMissionAPI : AppAPI {
    private Action<AppAPI, MutableMissionModel> mSucceedCallback;

    private IMission mTargetMission;

    public MissionChangeMissionAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/mission/changemission";
    }

    public void RegisterCallback(Action<AppAPI, MutableMissionModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(IMission mission) {
        // Kept so OnSucceed can copy type and group, so Send must come before OnSucceed; a second
        // Send on this instance replaces it.
        mTargetMission = mission;
        mRequestData["type"] = mTargetMission.Type.ToString().ToLowerInvariant();
        mRequestData["id"] = mTargetMission.Id.ToString();
        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            MutableMissionModel mission = new MutableMissionModel(mTargetMission.Type, mTargetMission.Group, node["mission"]);
            // The replacement mission is flagged with ChangeNew(true) before the callback sees it.
            mission.ChangeNew(true);

            mSucceedCallback(this, mission);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
