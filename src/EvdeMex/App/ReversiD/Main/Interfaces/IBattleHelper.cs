/*
 * A battle helper's user data plus its HelperCard and a HelperToken. It repeats several IUser
 * members but does not extend IUser.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IBattleHelper
    {
        int BattleWonCount { get; }
        CupTitleId CupTitleId { get; }
        ImmutableCardModel HelperCard { get; }
        string HelperToken { get; }
        bool IsAmbassador { get; }
        bool IsFriend { get; }
        bool IsOfficial { get; }
        string LastClassRankId { get; }
        ClassMatchId LastHighestClassId { get; }
        int Rank { get; }
        ulong UserId { get; }
        string Username { get; }
    }
}
