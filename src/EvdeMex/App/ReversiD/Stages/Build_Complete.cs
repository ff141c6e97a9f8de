/*
 * A parameterless, void callback type named for a completed build.
 */
namespace EvdeMex.App.ReversiD.Stages
{
	public delegate void Build_Complete();
}
