/*
 * Sends a friend application to one user and returns the FriendModel parsed from the reply. There
 * are two entry points. SendUserId writes the numeric id to "user_id" as a decimal string, and
 * SendUserUqId writes the string id to "user_uqid".
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class FriendApplyAPI : AppAPI
{
	private Action<AppAPI, FriendModel> mSucceedCallback;

	public FriendApplyAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/friend/apply";
	}

	public void RegisterCallback(
		Action<AppAPI, FriendModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void SendUserId(ulong userId)
	{
		mRequestData["user_id"] = userId.ToString();

		Send();
	}

	public void SendUserUqId(string userUqId)
	{
		mRequestData["user_uqid"] = userUqId;

		Send();
	}
	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		// If no success callback is registered, the reply is not parsed.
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
