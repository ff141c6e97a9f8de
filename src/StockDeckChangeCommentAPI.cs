/*
 * Changes the comment of a stored deck on the server and then applies the same comment to the
 * local StockDeckModel. Send keeps both the deck and the text, so OnSucceed can update that same
 * instance and pass it back.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class StockDeckChangeCommentAPI : AppAPI
{
	private StockDeckModel mStockDeck;
	private string mNewComment;
	private Action<AppAPI, StockDeckModel> mSucceedCallback;

	public StockDeckChangeCommentAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/stockdeck/changecomment";
	}

	public void RegisterCallback(
		Action<AppAPI, StockDeckModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(StockDeckModel stockDeck, string newComment)
	{
		mStockDeck = stockDeck;
		mNewComment = newComment;

		mRequestData["deck_id"].AsInt = mStockDeck.Id;
		mRequestData["comment"] = mNewComment;

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		// The local change happens only here, after success, and it runs even when no callback is
		// registered. OnFailure leaves the in-memory comment untouched.
		mStockDeck.ChangeComment(mNewComment);
		if (mSucceedCallback != null)
		{
			mSucceedCallback(this, mStockDeck);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
