/*
 * Declines a friend request identified by its request number, sent as "friend_request_no", and
 * passes back the FriendModel built from the reply. Unlike FriendAgreeAPI, it builds no friend
 * count model.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class FriendDisagreeAPI : AppAPI
{
	private Action<AppAPI, FriendModel> mSucceedCallback;

	public FriendDisagreeAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/friend/disagree";
	}

	public void RegisterCallback(
		Action<AppAPI, FriendModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string friendNo)
	{
		mRequestData["friend_request_no"] = friendNo;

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
