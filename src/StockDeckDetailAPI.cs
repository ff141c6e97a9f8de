/*
 * Loads the details of a stored deck into the StockDeckModel given to Send. It fills that object
 * in place and then passes the same object to the callback.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class StockDeckDetailAPI : AppAPI
{
	private StockDeckModel mStockDeck;
	private Action<AppAPI, StockDeckModel> mSucceedCallback;

	public StockDeckDetailAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/stockdeck/detail";
	}

	public void RegisterCallback(
		Action<AppAPI, StockDeckModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(StockDeckModel stockDeck)
	{
		mStockDeck = stockDeck;

		mRequestData["deck_id"].AsInt = mStockDeck.Id;

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		// Runs before the callback check, so the deck is filled from the reply even when no
		// callback is registered.
		mStockDeck.ParseDetail(node);
		if (mSucceedCallback != null)
		{
			mSucceedCallback(this, mStockDeck);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
