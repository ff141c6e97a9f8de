/*
 * Accepts a pending friend request, identified by its request number. It hands back both the new
 * FriendModel and a before/after count model. Both are built from the same reply node, and the
 * count model is read from its "curr_friend" entry.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;

public class FriendAgreeAPI : AppAPI
{
	private Action<AppAPI, FriendModel, ImmutableBeforeAfterModel<int>> mSucceedCallback;

	public FriendAgreeAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/friend/agree";
	}

	public void RegisterCallback(
		Action<AppAPI, FriendModel, ImmutableBeforeAfterModel<int>> succeedCallback,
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
			// The third argument, 0, is passed through as given. This is the same "curr_friend"
			// construction that FriendDeleteAPI uses.
			var beforeAfter = new ImmutableBeforeAfterModel<int>(node, "curr_friend", 0);
			mSucceedCallback(this, q, beforeAfter);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
