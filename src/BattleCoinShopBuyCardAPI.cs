/*
 * Requests a battle coin shop card purchase. RegisterCallback stores the handlers. Send wraps one
 * goods id and buy count in a single-element card array and hands off to the base Send. OnSucceed
 * then turns the reply into a ShopBuyResultModel for the success handler. The path and both flags
 * are set in the constructor, before any Send.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// バトルコインショッピングカード購入API
/// </summary>
public class BattleCoinShopBuyCardAPI : AppAPI
{
	// ============================================================
	/// <summary>
	/// シグナルのサブスクライブ
	/// </summary>
	private Action<AppAPI, ShopBuyResultModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BattleCoinShopBuyCardAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/battlecoinshop/buycard";
		UseTransaction = true;
		mIgnoreAppVersionUpdate = true;
	}

	// ============================================================
	//! コールバック
	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, ShopBuyResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		// A later call replaces both stored handlers, and only the latest pair is used. The
		// handlers must be in place before the reply arrives.
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// ============================================================
	/// <summary>
	/// APIを呼ぶ
	/// </summary>
	public void Send(int goodsId, int count)
	{
		JSONArray cardArray = new JSONArray();
		JSONClass card = new JSONClass();
		card["goods_id"].AsInt = goodsId;
		card["buy_count"].AsInt = count;
		// The request always carries exactly one entry, so buying different goods takes separate
		// calls.
		cardArray.Add(card);
		mRequestData["card"] = cardArray;

		base.Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			ShopBuyResultModel shopBuyResultModel = new ShopBuyResultModel(node);
			mSucceedCallback(this, shopBuyResultModel);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
