/// <summary>
/// Purchase age bands valued 0, 16 and 20, with -1 and 999 markers; NO_CHARGE aliases RANGE_1, so
/// both equal 0.
/// </summary>
public enum PurchaseAgeZone
{
    UNKNOWN           = -1,
    RANGE_1           = 0,  //0歳から
    RANGE_2           = 16, //16歳以上
    RANGE_3           = 20, //20歳以上
    NOT_REGISTERED    = 999, //月間制限額不透明
    NO_CHARGE         = RANGE_1,
}
