/*
 * Where a skill reaches: placed pieces, backstage, the board, or the deck.
 */
namespace EvdeMex.App.ReversiD.Common.Essentials
{
	public enum SkillRange
	{
        UNKNOWN,
        PLACED,
        BACKSTAGE,
        BOARD,
        DECK,
	}
}
