/*
 * Button state frames numbered from 1: NORMAL is 1, HIGHLIGHTED 2, SELECTED 3 and DISABLED 4.
 */
namespace EvdeMex.App.ReversiD.UIControls
{
	public enum ButtonStateFrame
	{
		NORMAL = 1,
		HIGHLIGHTED,
		SELECTED,
		DISABLED,
	}
}
