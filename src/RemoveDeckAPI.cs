/*
 * Deletes one deck, sending its number and, for CUP, CLASS_MATCH and TOWER decks, its type.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;

public class RemoveDeckAPI : AppAPI
{
	private Action<AppAPI, int> mSucceedCallback;

	/// <summary>
	/// Set in Send before the request goes out. OnSucceed passes it to the callback because the
	/// response node is not read.
	/// </summary>
	public int DeckNo
	{
		get;
		private set;
	}

	public RemoveDeckAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/deck/removedeck";
	}

	public void RegisterCallback(Action<AppAPI, int> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(ICardDeck deck)
	{
		DeckNo = deck.No;
		base.RequestData["deck_no"] = deck.No.ToString();
		// Other deck types, NORMAL among them, send no "deck_type".
		switch (deck.Type)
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
			mSucceedCallback(this, DeckNo);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
