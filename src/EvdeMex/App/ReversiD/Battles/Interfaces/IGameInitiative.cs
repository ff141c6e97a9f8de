/*
 * Decides, through a single boolean call, which side attacks first.
 */
namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	public interface IGameInitiative
	{
		bool DecideAttackFirst();
	}
}
