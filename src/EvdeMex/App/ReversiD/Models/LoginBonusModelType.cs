/*
 * Time-of-day slots for login bonuses, coded 0 to 2.
 */
namespace EvdeMex.App.ReversiD.Models
{
	public enum LoginBonusModelType
	{
		MORNING = 0,
		NOON = 1,
		NIGHHT = 2,
	}
}
