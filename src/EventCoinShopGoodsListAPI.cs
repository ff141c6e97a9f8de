/*
 * Loads the goods list of one event coin shop. Send stores the string event coin id in the request
 * and calls the base Send. OnSucceed builds an EventCoinModel from the reply for the success
 * handler registered through RegisterCallback.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// イベントコインショッピング商品一覧API
/// </summary>
public class EventCoinShopGoodsListAPI : AppAPI
{
	private Action<AppAPI, EventCoinModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public EventCoinShopGoodsListAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/eventcoinshop/goodslist";
		mAllowedPlainText = true;
	}

	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, EventCoinModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	/// <summary>
	/// APIを呼ぶ
	/// </summary>
	public void Send(string eventCoinId)
	{
		mRequestData["event_coin_id"] = eventCoinId;

		base.Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		// This step is skipped when no handler is registered, so the reply is then not turned into
		// a model.
		if (mSucceedCallback != null)
		{
			EventCoinModel eventCoinModel = new EventCoinModel(node);
			mSucceedCallback(this, eventCoinModel);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
