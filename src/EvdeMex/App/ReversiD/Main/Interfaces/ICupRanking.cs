using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface ICupRanking : IRanking
    {
        CupTitleId CurrentCupTitleId { get; }
        IUser User { get; }
    }
}
