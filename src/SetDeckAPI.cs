/*
 * Saves a deck's leader, cards, name and type with "/deck/setdeck", and on success returns the
 * same CardDeckModel instance the caller passed in.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;

public class SetDeckAPI : AppAPI
{
	private Action<AppAPI, CardDeckModel> mSucceedCallback;

	/// <summary>
	/// Kept from Send so that OnSucceed can return it. The response node is not read, so the model
	/// is not updated from the server.
	/// </summary>
	private CardDeckModel mCardDeck;

	public SetDeckAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/deck/setdeck";
	}

	public void RegisterCallback(Action<AppAPI, CardDeckModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(CardDeckModel cardDeck)
	{
		mCardDeck = cardDeck;
		base.RequestData["deck_no"] = cardDeck.No.ToString();
		base.RequestData["leader_card_uqid"] = cardDeck.LeaderCardUqId;
		// The card ids go out as a JSON array, in the order the deck enumerates its cards.
		JSONArray jSONArray = new JSONArray();
		foreach (ImmutableCardModel item in cardDeck)
		{
			jSONArray.Add(item.UqId);
		}
		base.RequestData["card_uqid"] = jSONArray;
		// A null or empty name leaves "name" out.
		if (!string.IsNullOrEmpty(cardDeck.DeckName))
		{
			base.RequestData["name"] = cardDeck.DeckName;
		}
		switch (cardDeck.Type)
		{
		case DeckType.CUP:
			base.RequestData["deck_type"] = "cup";
			break;
		case DeckType.CLASS_MATCH:
			base.RequestData["deck_type"] = "class_match";
			break;
		case DeckType.TOWER:
			base.RequestData["deck_type"] = "tower";
			break;
		}
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			mSucceedCallback(this, mCardDeck);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
