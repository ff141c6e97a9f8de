/*
 * Vertical text alignment choices: top, middle and bottom.
 */
using pumpkin.text;
 
namespace EvdeMex.App.ReversiD.Main.Views
{
	public enum TextBaseline
	{
		TOP,
		MIDDLE,
		BOTTOM,
	}
}
