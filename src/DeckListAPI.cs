/*
 * Loads the player's deck list of a given deck type, spreading the work over Unity coroutines. The
 * overridden Send waits briefly, adds card-cache parameters and then sends; on success Parse
 * rewrites the card data through APICardCache, builds a DeckValidator and hands it to the
 * callback.
 */
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;
using System.Collections;
using UnityEngine;

public class DeckListAPI : AppAPI
{
	private Action<AppAPI, DeckValidator> mSucceedCallback;

	/// <summary>
	/// Defaults to NORMAL. The Send overloads set it, and Parse reads it when it builds the
	/// validator.
	/// </summary>
	private DeckType mDeckType = DeckType.NORMAL;

	public DeckListAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/deck/list";
	}

	/// <summary>
	/// Both typed Send overloads end here, so every send goes through the delay and gets the card
	/// parameters.
	/// </summary>
	public override void Send()
	{
		UnityUtils.StartCoroutine(WaitThenSend());
	}

	public void Send(DeckType targetDeckType, bool withCanEvolutionFlag, bool withTrialDeck = false)
	{
		mDeckType = targetDeckType;
		base.RequestData["with_can_evolution_flag"].AsBool = withCanEvolutionFlag;
		base.RequestData["with_trial_deck"].AsBool = withTrialDeck;
		Send();
	}

	public void Send(DeckType targetDeckType)
	{
		mDeckType = targetDeckType;
		Send();
	}

	public void RegisterCallback(Action<AppAPI, DeckValidator> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			UnityUtils.StartCoroutine(Parse(node));
		}
	}

	protected override void OnFailure(APIError error)
	{
	}

	private IEnumerator WaitThenSend()
	{
		yield return new WaitForSeconds(0.03f);
		base.RequestData["card"] = APICardCache.CreateRequestParams(APIClock.Instance.Now);
		base.Send();
	}

	private IEnumerator Parse(JSONNode node)
	{
		yield return new WaitForEndOfFrame();
		// The card array is replaced by the cache's result, which uses AppAPI.LastServerTime,
		// before DeckValidator reads the node.
		node["card_box"]["card"] = APICardCache.CreateResponseCards(node["card_box"]["card"].AsArray, AppAPI.LastServerTime);
		yield return new WaitForEndOfFrame();
		DeckValidator list = new DeckValidator(mDeckType, node);
		yield return new WaitForEndOfFrame();
		mSucceedCallback(this, list);
		yield return null;
	}
}
