/*
 * Posts a user's "user_uqid" to the friend confirm endpoint and returns the FriendModel parsed
 * from the reply. If no success callback is registered, the reply is not parsed at all.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class FriendConfirmAPI : AppAPI
{
	private Action<AppAPI, FriendModel> mSucceedCallback;

	public FriendConfirmAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/friend/confirm";
	}

	public void RegisterCallback(
		Action<AppAPI, FriendModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string userUqId)
	{
		mRequestData["user_uqid"] = userUqId;

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			var q = new FriendModel(node);
			mSucceedCallback(this, q);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
