/*
 * Buys goods from an event coin shop. Send puts the event coin id at the top of the request and
 * places a one-entry goods array of goods id and buy count beside it, then calls the base Send.
 * OnSucceed wraps the reply in a ShopBuyResultModel for the handler stored by RegisterCallback.
 */
using System;
using SimpleJSON;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;

/// <summary>
/// イベントコインショッピング商品購入API
/// </summary>
public class EventCoinShopBuyGoodsAPI : AppAPI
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
	public EventCoinShopBuyGoodsAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/eventcoinshop/buygoods";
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
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	// ============================================================
	/// <summary>
	/// APIを呼ぶ
	/// </summary>
	public void Send(string eventCoinId, int goodsId, int buyCount)
	{
		// The coin id is a string and is sent as given, separately from the goods entry.
		mRequestData["event_coin_id"] = eventCoinId;

		JSONArray goods = new JSONArray();
		JSONClass goodsItem = new JSONClass();
		goodsItem["goods_id"].AsInt = goodsId;
		goodsItem["buy_count"].AsInt = buyCount;
		goods.Add(goodsItem);
		// The goods array always holds exactly one object, for example [{goods_id:5, buy_count:2}]
		// for goodsId 5 and buyCount 2.
		mRequestData["goods"] = goods;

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

	/// <summary>
	/// No failure handling is added here, and this class never reads mFailureCallback itself.
	/// </summary>
	protected override void OnFailure(APIError error)
	{
	}
}
