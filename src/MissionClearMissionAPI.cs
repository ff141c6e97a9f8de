/*
 * Reports a mission as cleared and returns the mission the server sends back. Send records the
 * mission and sends only its lowercased type and id. OnSucceed then builds a mutable mission model
 * from the reply's mission entry and fills in type and group from the recorded mission.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class MissionClearMissionAPI : AppAPI {
    private Action<AppAPI, MutableMissionModel> mSucceedCallback;

    private IMission mTargetMission;

    public MissionClearMissionAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/mission/clearmission";
    }

    public void RegisterCallback(Action<AppAPI, MutableMissionModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(IMission mission) {
        // OnSucceed reads this back, so Send must run first on this instance.
        mTargetMission = mission;
        mRequestData["type"] = mission.Type.ToString().ToLowerInvariant();
        mRequestData["id"] = mission.Id.ToString();
        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        // Unlike the change call, the rebuilt mission is not flagged as new here.
        if (mSucceedCallback != null) {
            MutableMissionModel mission = new MutableMissionModel(mTargetMission.Type, mTargetMission.Group, node["mission"]);
            mSucceedCallback(this, mission);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
