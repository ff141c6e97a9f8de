using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IBWMatchRanking : IRanking
    {
        BWMatchTeam Team { get; }
        IUser User { get; }
        int WinCnt { get; }
    }
}
