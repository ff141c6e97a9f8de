/*
 * Sends a rename request for one deck to "/deck/changename" and reports success through a callback
 * that receives only the API object. Callers register callbacks first, then call Send with the
 * deck type, number and new name; the response body is not read.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using SimpleJSON;
using System;

public class ChangeDeckNameAPI : AppAPI
{
	private Action<AppAPI> mSucceedCallback;

	public ChangeDeckNameAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/deck/changename";
	}

	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	/// <summary>
	/// Deck types other than CUP, CLASS_MATCH and TOWER add no "deck_type" field, and a null
	/// newName leaves "name" out.
	/// </summary>
	public void Send(DeckType deckType, int deckNo, string newName)
	{
		switch (deckType)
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
		base.RequestData["deck_no"] = deckNo.ToString();
		if (newName != null)
		{
			base.RequestData["name"] = newName;
		}
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			mSucceedCallback(this);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
