/*
 * Lists cell highlight styles: flat, or blinking blue, orange or red.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
	public enum CellHighlight 
	{
		UNKNOWN,
		FLAT,
		BLINK_BLUE,
		BLINK_ORANGE,
		BLINK_RED,
	}
}
