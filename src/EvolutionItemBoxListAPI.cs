/*
 * Requests the evolution item box list and turns the reply into an EvoItemListModel for the
 * caller. RegisterCallback should come before the reply arrives, because OnSucceed reads the
 * stored success callback at that point.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class EvolutionItemBoxListAPI : AppAPI
{
	private Action<AppAPI, EvoItemListModel> mSucceedCallback;

	public EvolutionItemBoxListAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/evoitembox/list";
	}
	
	public void RegisterCallback(
		Action<AppAPI, EvoItemListModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		// With no success callback registered, the reply is dropped and no model is built.
		if (mSucceedCallback != null)
		{
			var model = new EvoItemListModel(node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
