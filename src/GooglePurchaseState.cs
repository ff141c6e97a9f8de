/// <summary>
/// 購入ステータス
/// </summary>
public enum GooglePurchaseState
{
	/// <summary>
	/// PURCHASED is 0, so a default value reads as a completed purchase.
	/// </summary>
	PURCHASED = 0, // 購入完了
	CANCELED  = 1, // ユーザーによる購入のキャンセル
	REFUNDED  = 2, // Googleのカスタマーセンターによる払い戻し
}
