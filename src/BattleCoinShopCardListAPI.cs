/*
 * Fetches the battle coin shop's card list and hands it to the success handler as a
 * ShopItemCardListModel tagged with ShopType.BATTLE_COIN. There is no Send overload here, so
 * callers use the inherited Send after RegisterCallback.
 */
using System;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

/// <summary>
/// バトルコインショッピングカード一覧API
/// </summary>
public class BattleCoinShopCardListAPI : AppAPI
{
	private Action<AppAPI, ShopItemCardListModel> mSucceedCallback;

	// ============================================================
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BattleCoinShopCardListAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/battlecoinshop/cardlist";
		mAllowedPlainText = true;
	}

	// ============================================================
	/// <summary>
	/// コールバックを登録する
	/// </summary>
	public void RegisterCallback(Action<AppAPI, ShopItemCardListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		// With no success handler registered, the reply is never parsed into a model.
		if (mSucceedCallback != null)
		{
			ShopItemCardListModel shopItemCardListModel = new ShopItemCardListModel(ShopType.BATTLE_COIN, node);
			mSucceedCallback(this, shopItemCardListModel);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
