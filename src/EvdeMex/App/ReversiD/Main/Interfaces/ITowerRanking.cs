/*
 * A tower ranking row that adds a cleared floor count.
 */
namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface ITowerRanking : IRanking
    {
        int ClearedFloor { get; }
        IUser User { get; }
    }
}
