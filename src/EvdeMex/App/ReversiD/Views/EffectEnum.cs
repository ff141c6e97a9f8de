/*
 * Effect kinds coded 0 to 3: win count, continuous win, rank difference and total bonus.
 */
namespace EvdeMex.App.ReversiD.Views
{
	public enum EffectEnum
	{
		WIN_COUNT						= 0,
		CONTINUOUS_WIN      			= 1,
		RANK_DIFF						= 2,
		TOTAL_BONUS						= 3,
	}
}
