/*
 * Saves a card deck, chosen by type and number, as a stored deck with a name, comment and favorite
 * flag. It reports the deck id from the reply plus a status model from the reply's "stock_deck"
 * entry.
 */
using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class StockDeckSaveAPI : AppAPI
{
	private Action<AppAPI, string, StockDeckStatusModel> mSucceedCallback;

	public StockDeckSaveAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/stockdeck/save";
	}

	public void RegisterCallback(
		Action<AppAPI, string, StockDeckStatusModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(
		DeckType deckType, int deckNo, string deckName, string comment, bool isFavorite)
	{
		// Same rule as StockDeckLoadAPI: NORMAL sends no "deck_type", and other types send the
		// enum name in lower case.
		if (deckType != DeckType.NORMAL)
		{
			mRequestData["deck_type"] = deckType.ToString().ToLowerInvariant();
		}
		mRequestData["deck_no"].AsInt = deckNo;
		mRequestData["name"] = deckName;
		mRequestData["comment"] = comment;
		mRequestData["favorite"].AsBool = isFavorite;

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			var status = new StockDeckStatusModel(node["stock_deck"]);
			// The id is passed on as the reply's string Value, even though the other stock deck
			// requests send deck_id as an int.
			mSucceedCallback(this, node["deck_id"].Value, status);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
