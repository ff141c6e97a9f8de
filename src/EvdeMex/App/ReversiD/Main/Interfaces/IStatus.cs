/*
 * A maintenance flag paired with a message string.
 */
namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IStatus
    {
        bool IsMaintenance { get; }
        string Message { get; }
    }
}
