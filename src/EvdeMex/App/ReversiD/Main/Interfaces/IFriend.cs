using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IFriend : IUser
    {
        ulong UserId { get; }
    }
}
