using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IBattleWorld : IBattleArea
    {
        BattleAreaModel AsEventBattle { get; }
        bool HasMultipleAreas { get; }
    }
}
