/*
 * Claims a mission's reward and gives the caller a reward model built from both the claimed
 * mission and the reply. Send stores the mission and sends its lowercased type and id. OnSucceed
 * pairs that stored mission with the reply node.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

public class MissionReceiveRewardAPI : AppAPI {
    private Action<AppAPI, ImmutableReceiveMissionRewardModel> mSucceedCallback;

    private IMission mTargetMission;

    public MissionReceiveRewardAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/mission/receivereward";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableReceiveMissionRewardModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(IMission mission) {
        // Needed later by OnSucceed; a second Send on this instance before the reply arrives would
        // pair the reply with the newer mission.
        mTargetMission = mission;
        mRequestData["type"] = mission.Type.ToString().ToLowerInvariant();
        mRequestData["id"] = mission.Id.ToString();
        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        if (mSucceedCallback != null) {
            ImmutableReceiveMissionRewardModel reward = new ImmutableReceiveMissionRewardModel(mTargetMission, node);
            mSucceedCallback(this, reward);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
