/*
 * Exposes the player's, the opponent's and the current turn's board regions, all read-only.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	public interface ITurnRegionKeeper
	{
		Region PlayersRegion { get; } 
		Region OpponentsRegion { get; }
		Region CurrentRegion { get; }
	}
}
