/// <summary>
/// Menu highlight targets valued 0 to 17; MAX, at 18, equals the count of members before it.
/// </summary>
public enum MenuHighlightTarget
{
	UNKOWN,
	POWER_UP,
	EVOLUTION,
	SALE,
	EVOITEM,
	QUEST,
	EVENT,
    PVP_CLASS_MATCH,
	PVP_COLOSSEUM,
	PVP_QUICK,
    PVP_NEAR,
    PVP_ID,
    PVP_FRIEND,
	GACHA,
 	MENU,
	SHOP,
    TOWER,
    PVP_CUSTOM_BATTLE,
	MAX,
}
