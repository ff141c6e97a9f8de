/*
 * Fetches a page of gifts and merges it into a list model owned by the caller, then passes that
 * same list instance to the success callback. Send takes the starting offset and the page size.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using System;

// ギフトリストを更新するAPIを扱うクラス
public class GiftBoxListAPI : AppAPI {

    private MutableGiftListModel          mCurrentList;
    private Action<AppAPI, MutableGiftListModel> mSucceedCallback;

    public GiftBoxListAPI(ImmutableSessionModel session, MutableGiftListModel currentList) : base(session) {

        mPath           = "/giftbox/list";

        mCurrentList    = currentList;
    }

    public void RegisterCallback(Action<AppAPI, MutableGiftListModel> succeedCallback, Action<AppAPI, APIError> failureCallback) {

        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    #region SEND METHODS

    public void Send(int rangeFrom, int count) {

        mRequestData["range_from"].AsInt = rangeFrom;
        mRequestData["count"].AsInt = count;

        this.Send();
    }

    #endregion // SEND METHODS
    #region API_EVENTS

    protected override void OnSucceed(SimpleJSON.JSONNode node) {

        // This runs even when no callback is registered, so the caller's list changes on every
        // successful reply. A null list given to the constructor throws here.
        mCurrentList.Update(node);

        if (mSucceedCallback != null) {
            mSucceedCallback(this, mCurrentList);
        }
    }

    protected override void OnFailure(APIError error) {

    }

    #endregion // API_EVENTS
}
