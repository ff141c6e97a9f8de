/*
 * Declares an empty interface that serves only as a marker type.
 */
namespace EvdeMex.App.ReversiD.Common.Models
{
    public interface ICardMaster
    {
    }
}
