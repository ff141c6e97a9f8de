/*
 * Whether custom battles can be created or joined, with a maintenance flag and message.
 */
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
