/*
 * Kinds of new icon: UNKNOWN is 0, then CARD, TAB and CELL follow as 1 to 3.
 */
using MessagePack;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public enum NewIconType
	{
		UNKNOWN = 0,
		CARD,
		TAB,
		CELL,
	}
}
