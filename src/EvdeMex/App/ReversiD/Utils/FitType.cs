/*
 * How content fits: automatically, by height, or by width.
 */
namespace EvdeMex.App.ReversiD.Utils
{
	public enum FitType
	{
		AUTO,
		HEIGHT,
		WIDTH,
	}
}
