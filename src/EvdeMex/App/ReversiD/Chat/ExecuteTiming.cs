/*
 * When a chat action runs: immediately, or at the next turn count.
 */
namespace EvdeMex.App.ReversiD.Chat
{
    public enum ExecuteTiming
    {
        Immidiately,
        NextTurnCount
    }
}
