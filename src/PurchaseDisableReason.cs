/// <summary>
/// Purchase availability reasons: UNKONWN is 0 and OK is 1; OVER_LIMIT_OF_MONTHLY_AMOUNT aliases
/// OVER_MONTHLY_LIMIT, so both equal 4.
/// </summary>
public enum PurchaseDisableReason
{
    UNKONWN,
    OK,                     //購入可能
    NOT_REGISTERED_AGE_ZONE,//生年月日未登録
    INVALID_AGE_ZONE,       //年齢区分が正しくない
    OVER_MONTHLY_LIMIT,     //月間制限額を超えている
    OVER_LIMIT_OF_MONTHLY_AMOUNT = OVER_MONTHLY_LIMIT,
}
