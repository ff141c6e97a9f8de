/*
 * A custom-battle ranking row that only redeclares members IRanking already has.
 */
namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface ICustomBattleRanking : IRanking
    {
        long Point { get; }
        IUser User { get; }
    }
}
