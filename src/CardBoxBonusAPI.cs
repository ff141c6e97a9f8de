/*
 * Fetches the card bonus data from "/cardbox/bonus", with mAllowedPlainText set. The response is
 * wrapped in a MutableCardBoxBonusModel for the callback.
 */
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

/// <summary>
/// カードボーナス
/// </summary>
public class CardBoxBonusAPI : AppAPI
{
    System.Action<AppAPI, MutableCardBoxBonusModel> mSucceedCallback;

    /// <summary>
    /// This is the only request here whose constructor takes no session and chains to the base
    /// constructor without arguments.
    /// </summary>
    public CardBoxBonusAPI()
    {
        mPath = "/cardbox/bonus";
        mAllowedPlainText = true;
    }

    //
    // Callback登録
    //
    public void RegisterCallback(System.Action<AppAPI, MutableCardBoxBonusModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    //
    // 成功時の処理
    //
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The model is mutable, so the receiver may change it after delivery.
            var model = new MutableCardBoxBonusModel(node);
            mSucceedCallback(this, model);
        }
    }

    //
    // 失敗時の処理
    //
    protected override void OnFailure(APIError error)
    {
    }
}
