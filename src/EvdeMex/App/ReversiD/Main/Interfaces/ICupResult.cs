/*
 * A marker interface with no members, so implementing it adds no behavior.
 */
namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface ICupResult
    {
    }
}
