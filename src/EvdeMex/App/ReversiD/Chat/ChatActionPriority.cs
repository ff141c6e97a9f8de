/*
 * Priority levels for NPC chat actions; HIGH has the lowest numeric value, 0.
 */
namespace EvdeMex.App.ReversiD.Chat
{
    public enum ChatActionPriority
    {
        HIGH,
        NORMAL,
        LOW
    }
}
