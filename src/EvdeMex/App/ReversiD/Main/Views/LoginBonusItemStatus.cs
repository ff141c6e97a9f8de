/*
 * States of a login bonus item, coded 0 to 4, with UNKNOWN as 0.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	public enum LoginBonusItemStatus
	{
		UNKNOWN = 0,
		END = 1,
		ACTIVE = 2,
		STILL = 3,
		ACTIVE_MAX = 4,
	}
}
