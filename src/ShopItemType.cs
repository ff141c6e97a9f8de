/// <summary>
/// Shop item categories; UNKNOWN is 0, so CARD through BATTLE_COIN take 1 to 6.
/// </summary>
public enum ShopItemType
{
	UNKNOWN = 0,
	CARD,
	EVOITEM,
	EVENT,
	GOLD,
	REVERSE_COIN,
    BATTLE_COIN,
}
