/*
 * Lists external battle resources for tribes and cells, with NONE as zero. The mixed-case entries
 * and the upper-case CELL_ entries are separate values with different numbers.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
	public enum BattleExternalResource
	{
		NONE,
		Tribe_GOD,
		Tribe_DEMON,
		Tribe_DRAGON,
		Tribe_ALL,
		Cell_HEAL,
		Cell_DMG_A,
		Cell_DMG_B,
		Cell_SAVOID,
		Cell_QUESTION,
		Cell_BLACKONLY,
		Cell_WHITEONLY,
		// The names the views and presentations use as well.
		CELL_REGION_BLACK,
		CELL_REGION_WHITE,
		CELL_SPECIAL_DMG_A,
		CELL_SPECIAL_DMG_B,
		CELL_SPECIAL_HEAL,
		CELL_SPECIAL_QUESTION,
		CELL_SPECIAL_SAVOID,
		CELL_TRIBE_ALL,
		CELL_TRIBE_DEMON,
		CELL_TRIBE_DRAGON,
		CELL_TRIBE_GOD,
	}
}
