/*
 * Asks for the bingo status of one gacha, identified by "gacha_id". It passes on whatever
 * ImmutableGachaBingoModel.CreateIfExists produces from the reply. The request sets
 * UseTransaction, as GachaEventCoinAPI and GachaGoldAPI also do.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

public class GachaBingoStatusAPI : AppAPI
{
	private Action<AppAPI, ImmutableGachaBingoModel> mSucceedCallback;

	public GachaBingoStatusAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/gacha/bingostatus";
		UseTransaction = true;
	}

	public void RegisterCallback(
		Action<AppAPI, ImmutableGachaBingoModel> succeedCallback,
		Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string gachaId)
	{
		mRequestData["gacha_id"] = gachaId;
		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			var bingo = ImmutableGachaBingoModel.CreateIfExists(node);
			mSucceedCallback(this, bingo);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
