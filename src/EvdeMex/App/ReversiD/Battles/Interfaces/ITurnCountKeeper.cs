/*
 * Exposes the current turn count as a read-only number.
 */
namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	public interface ITurnCountKeeper
	{
		int TurnCount { get; }
	}
}
