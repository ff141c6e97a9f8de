/*
 * Lists the outcomes of a promotional battle, numbered from 1, so zero is not a named value.
 */
namespace EvdeMex.App.ReversiD.Battles.Models.ClassMatch
{
	public enum PromotionalBattleResult
	{
		NONE = 1,
		WIN = 2,
		LOSE = 3
	}
}
