/*
 * Copies a stored deck into one of the player's card decks and returns the resulting
 * CardDeckModel. Send remembers the target deck and the card box. OnSucceed then builds the new
 * model from the target's type, the reply and that card box.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class StockDeckLoadAPI : AppAPI
{
	private Action<AppAPI, CardDeckModel> mSucceedCallback;
	private ICardDeck mTargetDeck;
	private ICardBox mCardBox;

	public StockDeckLoadAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/stockdeck/load";
	}

	public void RegisterCallback(
		Action<AppAPI, CardDeckModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(
		ICardBox cardBox, ICardDeck cardDeck, IStockDeck stockDeck)
	{
		mCardBox = cardBox;
		mTargetDeck = cardDeck;

		// The deck type is sent only when it is not NORMAL, as the enum name in lower case. For
		// NORMAL the key is left out.
		if (mTargetDeck.Type != EvdeMex.App.ReversiD.Common.Essentials.DeckType.NORMAL)
		{
			mRequestData["deck_type"] = mTargetDeck.Type.ToString().ToLowerInvariant();
		}
		mRequestData["deck_no"].AsInt = mTargetDeck.No;
		// Only the stock deck's Id is used, and it is not kept after Send.
		mRequestData["deck_id"].AsInt = stockDeck.Id;

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback == null) { return; }

		var cardDeck = new CardDeckModel(mTargetDeck.Type, node, mCardBox);
		// Info is copied from the target deck onto the model built from the reply.
		cardDeck.Info = mTargetDeck.Info;
		mSucceedCallback(this, cardDeck);
	}

	protected override void OnFailure(APIError error)
	{
	}
}
