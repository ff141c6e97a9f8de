/*
 * Declares a card that exposes only a string Id.
 */
namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    public interface IMetaCard
    {
        string Id { get; }
    }
}
