using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IRanking
    {
        long Point { get; }
        long Ranking { get; }
        IUser User { get; }
    }
}
