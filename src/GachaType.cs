/// <summary>
/// Gacha kinds with explicit values from 0 to 5, UNKNOWN being 0.
/// </summary>
public enum GachaType
{
    UNKNOWN = 0,
    GOLD = 1,
    PREMIUM = 2,
    OTHELLOTO = 3,
    BONUSGOLD = 4,
    EVENTCOIN = 5,
}
