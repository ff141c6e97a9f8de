/*
 * Loads the player's card box from "/cardbox/list" with help from APICardCache. Every request
 * attaches cache parameters stamped with APIClock's current time. The response's card array is
 * merged through the cache using the last server time, and the CardBoxModel is then built in a
 * coroutine spread over several frames.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System.Collections;
using UnityEngine;

public class CardBoxAPI : AppAPI
{
    System.Action<AppAPI, CardBoxModel> mSucceedCallback;

    public CardBoxAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/cardbox/list";
    }

    /// <summary>
    /// This overrides the base Send, so every path, including Send(bool), attaches the card cache
    /// parameters.
    /// </summary>
    public override void Send()
    {
        mRequestData["card"] = APICardCache.CreateRequestParams(APIClock.Instance.Now);
        base.Send();
    }

    public void Send(bool withCanEvolutionFlag)
    {
        // The flag is written before Send, so it lives in mRequestData alongside the cache
        // parameters.
        mRequestData["with_can_evolution_flag"].AsBool = withCanEvolutionFlag;
        Send();
    }

    //
    // Callback登録
    //
    public void RegisterCallback(System.Action<AppAPI, CardBoxModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // Parsing is deferred to a coroutine, so the callback fires on a later frame rather
            // than during OnSucceed.
            UnityUtils.StartCoroutine(Parse(node));
        }
    }

    protected override void OnFailure(APIError error)
    {
    }

    /// <summary>
    /// The coroutine waits for the end of a frame before each heavy step: the cache merge, the
    /// model build, and the callback. The callback therefore arrives at least three frame ends
    /// after the response. The null check on mSucceedCallback happens only in OnSucceed.
    /// </summary>
    private IEnumerator Parse(JSONNode node)
    {
        yield return new WaitForEndOfFrame();
        // The card array is replaced in place with the cache's merged cards, so CardBoxModel reads
        // the merged data rather than the raw response.
        node["card_box"]["card"] = APICardCache.CreateResponseCards(node["card_box"]["card"].AsArray, AppAPI.LastServerTime);
        yield return new WaitForEndOfFrame();

        var list = new CardBoxModel(node);
        yield return new WaitForEndOfFrame();

        mSucceedCallback(this, list);
        yield return null;
    }
}
