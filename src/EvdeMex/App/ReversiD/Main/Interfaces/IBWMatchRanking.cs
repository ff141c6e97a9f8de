/*
 * A black-and-white match ranking row that adds the team and a win count.
 */
namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IBWMatchRanking : IRanking
    {
        BWMatchTeam Team { get; }
        IUser User { get; }
        int WinCnt { get; }
    }
}
