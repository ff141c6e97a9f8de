/*
 * Marks a user as a friend and redeclares the UserId that IUser already has.
 */
namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IFriend : IUser
    {
        ulong UserId { get; }
    }
}
