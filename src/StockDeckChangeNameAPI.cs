/*
 * Renames a stored deck on the server and then applies the new name to the same StockDeckModel
 * instance given to Send. That updated instance is what the callback receives.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class StockDeckChangeNameAPI : AppAPI
{
	private StockDeckModel mStockDeck;
	private string mNewName;
	private Action<AppAPI, StockDeckModel> mSucceedCallback;

	public StockDeckChangeNameAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/stockdeck/changename";
	}


	public void RegisterCallback(
		Action<AppAPI, StockDeckModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(StockDeckModel stockDeck, string newName)
	{
		mStockDeck = stockDeck;
		mNewName = newName;

		mRequestData["deck_id"].AsInt = mStockDeck.Id;
		mRequestData["name"] = mNewName;

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		// The local rename runs before the callback check, so it happens even with no callback
		// registered. OnFailure does not touch the name.
		mStockDeck.ChangeDeckName(mNewName);
		if (mSucceedCallback != null)
		{
			mSucceedCallback(this, mStockDeck);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
