/*
 * Fetches all stored decks and returns them as a list of StockDeckModel, one per entry of the
 * reply's "stock_deck_list", in reply order.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class StockDeckListAPI : AppAPI
{
	private Action<AppAPI, List<StockDeckModel>> mSucceedCallback;

	public StockDeckListAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/stockdeck/list";
	}

	public void RegisterCallback(
		Action<AppAPI, List<StockDeckModel>> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback == null) { return; }

		var list = node["stock_deck_list"];
		var decks = new List<StockDeckModel>();
		// A reply without the list still triggers the callback, with an empty list.
		if (list == null)
		{
			mSucceedCallback(this, decks);
			return;
		}

		// For example, three entries give three models with index 0 first. The count is read once
		// into imax.
		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			var data = list[i];
			var deck = new StockDeckModel(data);
			decks.Add(deck);
		}

		mSucceedCallback(this, decks);
	}

	protected override void OnFailure(APIError error)
	{
	}
}
