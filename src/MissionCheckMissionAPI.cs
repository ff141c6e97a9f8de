/*
 * Queries the mission check endpoint for one mission type and passes the raw reply node, unparsed,
 * to the success callback.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;

public class MissionCheckMissionAPI : AppAPI {
    private Action<AppAPI, JSONNode> mSucceedCallback;

    public MissionCheckMissionAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/mission/checkmission";
    }

    public void RegisterCallback(Action<AppAPI, JSONNode> succeedCallback, Action<AppAPI, APIError> failureCallback) {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(MissionType type) {
        // The enum name is lowercased with the invariant culture, so the sent type does not vary
        // with the device locale.
        mRequestData["type"] = type.ToString().ToLowerInvariant();
        base.Send();
    }

    protected override void OnSucceed(JSONNode node) {
        // With no callback registered the reply is dropped.
        if (mSucceedCallback != null) {
            mSucceedCallback(this, node);
        }
    }

    protected override void OnFailure(APIError error) {

    }
}
