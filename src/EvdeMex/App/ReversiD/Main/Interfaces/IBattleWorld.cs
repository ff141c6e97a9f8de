/*
 * A battle area that adds a multi-area flag and a BattleAreaModel for event battles.
 */
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IBattleWorld : IBattleArea
    {
        BattleAreaModel AsEventBattle { get; }
        bool HasMultipleAreas { get; }
    }
}
