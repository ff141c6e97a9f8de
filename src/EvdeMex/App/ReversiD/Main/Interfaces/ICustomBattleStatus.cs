using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface ICustomBattleStatus
    {
        bool CanCreate { get; }
        bool CanJoin { get; }
        bool IsMaintenance { get; }
        string Message { get; }
    }
}
