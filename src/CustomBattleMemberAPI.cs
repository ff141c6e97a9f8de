/*
 * Fetches the member list of a custom battle and delivers it to the success callback as a
 * UserListModel of UserModel.
 */
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;
using System;

public class CustomBattleMemberAPI : AppAPI
{
	private Action<AppAPI, UserListModel<UserModel>> mSucceedCallback;

	public CustomBattleMemberAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/custombattle/member";
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, UserListModel<UserModel>> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string customBattleId)
	{
		base.RequestData["custom_battle_id"] = customBattleId;
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The "member" key is passed along with the whole node, and UserListModel reads the
			// entries from under that key.
			UserListModel<UserModel> obj = new UserListModel<UserModel>(node, "member");
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
