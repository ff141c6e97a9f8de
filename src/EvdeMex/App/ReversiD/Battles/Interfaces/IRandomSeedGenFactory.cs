/*
 * Creates seed generators, either with no arguments or from a battle number and a turn count.
 */
namespace EvdeMex.App.ReversiD.Battles.Interfaces
{
	/// <summary>
	/// IRandomSeedGen factory.
	/// </summary>
	public interface IRandomSeedGenFactory
	{
		IRandomSeedGen Create ();
		IRandomSeedGen Create (string battleNo, int turnCount);
	}
}
