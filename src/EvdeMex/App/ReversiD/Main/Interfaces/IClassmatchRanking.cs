/*
 * A class-match ranking row that adds the user's class rank id.
 */
namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IClassmatchRanking : IRanking
    {
        string ClassRankId { get; }
        IUser User { get; }
    }
}
