/*
 * Sets a helper card for one tribe through "/cardbox/sethelper". Send converts the Tribe into the
 * integer that the request's "element" field takes and adds the card's unique id. The success
 * callback gets only the API object.
 */
using System;
using System.Collections.Generic;
using SakashoAPI;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;

public class CardBoxSetHelperAPI : AppAPI {
    // SetHelper
    private Action<AppAPI> mSucceedCallback;
    private Tribe mTribe;
    private string mUqId;

    public CardBoxSetHelperAPI(ImmutableSessionModel session) : base(session) {
        mPath = "/cardbox/sethelper";
    }

    public void Send(Tribe tribe, string uqId)
    {
        mTribe = tribe;
        mUqId = uqId;

        // Maps GOD to 1, DEMON to 2 and DRAGON to 3; the dictionary is rebuilt on every Send.
        Dictionary<Tribe, int> tribeDic = new Dictionary<Tribe, int> {
            { Tribe.GOD, 1 },
            { Tribe.DEMON, 2 },
            { Tribe.DRAGON, 3 }
        };

        // Any Tribe value outside these three makes the indexer throw KeyNotFoundException before
        // anything is sent; for example, Tribe.DEMON sends element 2.
        mRequestData["element"].AsInt = tribeDic[mTribe];
        mRequestData["card_uqid"] = mUqId;
        Send();
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
