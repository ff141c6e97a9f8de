/*
 * A marker interface with no members, so implementing it adds no behavior.
 */
namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface ICardDetail
    {
    }
}
