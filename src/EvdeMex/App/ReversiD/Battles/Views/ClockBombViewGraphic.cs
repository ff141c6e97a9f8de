/*
 * Chooses the clock bomb graphic: CLOCK, which is the default zero, or FIRE.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
	public enum ClockBombViewGraphic
	{
		CLOCK,
		FIRE
	}
}
