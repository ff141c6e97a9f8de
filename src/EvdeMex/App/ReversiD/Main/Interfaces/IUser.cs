/*
 * The public profile of any user: name and id, rank, battle counts, class and cup standing, leader
 * card, a helper card per tribe, and friend, new, official and ambassador flags. Several
 * interfaces here extend it or redeclare some of its members.
 */
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IUser
    {
        int BattleCount { get; }
        int BattleWonCount { get; }
        ClassMatchId ClassMatchClassId { get; }
        CupTitleId CupTitleId { get; }
        IHelper Helper { get; }
        bool IsAmbassador { get; }
        bool IsFriend { get; }
        bool IsNew { get; }
        bool IsOfficial { get; }
        string LastClassRankId { get; }
        ClassMatchId LastHighestClassId { get; }
        double LastPlayTime { get; }
        ImmutableCardModel LeaderCard { get; }
        int Rank { get; }
        string UserComment { get; }
        ulong UserId { get; }
        string Username { get; }
    }
}
