/*
 * Refreshes the logged-in user's data. The reply can be delivered as a parsed LoginUserModel, as
 * the raw JSON node, or both, depending on which of the two registration methods were called.
 */
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Common.Models;

using System;

// ユーザデータを更新するAPIを扱うクラス
public class GetUserDataAPI : AppAPI {

    private Action<AppAPI, LoginUserModel>		mSucceedCallback;
    private Action<AppAPI, SimpleJSON.JSONNode>	mSucceedCallback2;

    /// <summary>
    /// ignoreAppEvent is copied into the inherited mIgnoreAppAPIEvent flag; it defaults to false.
    /// </summary>
    public GetUserDataAPI(ImmutableSessionModel session, bool ignoreAppEvent = false) : base(session) {

        mPath = "/member/getuserdata";
        mIgnoreAppAPIEvent = ignoreAppEvent;
    }

    public void RegisterCallback(Action<AppAPI, LoginUserModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }
    /// <summary>
    /// This shares mFailureCallback with RegisterCallback, so whichever of the two is called last
    /// sets the failure callback.
    /// </summary>
    public void RegisterCallback2(Action<AppAPI, SimpleJSON.JSONNode> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback2 = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        if (mSucceedCallback != null) {
            var model = new LoginUserModel(node);
            mSucceedCallback(this, model);
        }
        if (mSucceedCallback2 != null) {
            mSucceedCallback2(this, node);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
