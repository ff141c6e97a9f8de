/*
 * Declares a member-less interface that serves only as a marker type.
 */
namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    public interface IMessage
    {
    }
}
