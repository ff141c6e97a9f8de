/*
 * Deletes a stored deck by id. It hands back the same StockDeckModel given to Send, unchanged,
 * along with a status model from the reply's "stock_deck" entry.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class StockDeckRemoveAPI : AppAPI
{
	private StockDeckModel mStockDeck;
	private Action<AppAPI, StockDeckModel, StockDeckStatusModel> mSucceedCallback;

	public StockDeckRemoveAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/stockdeck/remove";
	}

	public void RegisterCallback(
		Action<AppAPI, StockDeckModel, StockDeckStatusModel> succeedCallback,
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
		if (mSucceedCallback != null)
		{
			// The status is built only when a callback is registered, unlike StockDeckFavoriteAPI,
			// which builds it first.
			var status = new EvdeMex.App.ReversiD.Main.Models.StockDeckStatusModel(node["stock_deck"]);
			mSucceedCallback(this, mStockDeck, status);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
