/*
 * A cup ranking row that adds the user's current cup title.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface ICupRanking : IRanking
    {
        CupTitleId CurrentCupTitleId { get; }
        IUser User { get; }
    }
}
