/*
 * Distinguishes a plain tap from a long tap.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	public enum TapState
	{
		Tap,
		LongTap
	}
}
