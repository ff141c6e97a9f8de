/*
 * Requests one battle deck from the "/battle/deck" endpoint and turns the JSON reply into a
 * CardDeckModel. Callers register their callbacks, then call Send with a deck number. The deck
 * type given to Send is kept in a field, because OnSucceed needs it to build the model from a
 * reply that arrives later.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class BattleDeckAPI: AppAPI
{
	public BattleDeckAPI(ImmutableSessionModel session): base(session)
	{
		mPath = "/battle/deck";
	}

	public void RegisterCallback(Action<AppAPI, CardDeckModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(int deckNo, DeckType deckType = DeckType.NORMAL)
	{
		mDeckType = deckType;
		mRequestData["deck_no"] = deckNo.ToString();
		if (mDeckType != DeckType.NORMAL)
		{
			// deck_type is added only for non-NORMAL types, so a normal request carries just
			// deck_no. The enum name is lower-cased before sending.
			mRequestData["deck_type"] = deckType.ToString().ToLowerInvariant();
		}
		Send();
	}
	
	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The card box is built from the reply's "card" array before the deck model, because
			// CardDeckModel takes it as an argument along with the whole reply node.
			CardBoxModel cardBoxModel = new CardBoxModel(node["card"].AsArray);
			CardDeckModel deckModel = new CardDeckModel(mDeckType, node, cardBoxModel);
			mSucceedCallback(this, deckModel);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}

	#region Privates
	private Action<AppAPI, CardDeckModel> mSucceedCallback;
	private DeckType mDeckType;
	#endregion
}
