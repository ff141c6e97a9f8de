/*
 * The base ranking row: a user, points and a rank position.
 */
namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IRanking
    {
        long Point { get; }
        long Ranking { get; }
        IUser User { get; }
    }
}
