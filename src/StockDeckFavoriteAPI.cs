/*
 * Sets or clears a stored deck's favorite flag, which is sent as a JSON boolean. On success it
 * applies the flag locally and reports the deck status read from the reply's "stock_deck" entry.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class StockDeckFavoriteAPI : AppAPI
{
	private StockDeckModel mStockDeck;
	private bool mNewFavorite;
	private Action<AppAPI, StockDeckModel, StockDeckStatusModel> mSucceedCallback;

	public StockDeckFavoriteAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/stockdeck/favorite";
	}

	public void RegisterCallback(
		Action<AppAPI, StockDeckModel, StockDeckStatusModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(StockDeckModel stockDeck, bool newFavorite)
	{
		mStockDeck = stockDeck;
		mNewFavorite = newFavorite;

		mRequestData["deck_id"].AsInt = mStockDeck.Id;
		mRequestData["favorite"].AsBool = mNewFavorite;

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		// Both the local flag and the status model are produced before the callback check. The
		// deck therefore changes even with no callback registered, and in that case the status
		// goes unused.
		mStockDeck.ChangeFavorite(mNewFavorite);
		var status = new StockDeckStatusModel(node["stock_deck"]);
		if (mSucceedCallback != null)
		{
			mSucceedCallback(this, mStockDeck, status);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
