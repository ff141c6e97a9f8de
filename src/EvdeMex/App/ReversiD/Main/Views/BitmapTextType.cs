/*
 * Names the bitmap text kinds: piece, power-up, counter and stage number.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	public enum BitmapTextType
	{
		PIECE,
		POWER_UP,
		COUNTER,
		STAGE_NO,
	}
}
