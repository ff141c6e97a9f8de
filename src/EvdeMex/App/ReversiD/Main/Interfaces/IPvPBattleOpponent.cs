using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IPvPBattleOpponent : IUser
    {
    }
}
