/*
 * Lists HP bar colours, with UNKNOWN as the default zero ahead of yellow.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
	public enum HPBarColor
	{
		UNKNOWN,
		YELLOW,
		ORANGE,
		RED,
		PINK,
		GREEN
	}
}
