/*
 * The logged-in player's own account state on top of IUser. It covers currencies (gold, battle
 * coin, reverse coin), stamina and its maximum, rank experience progress, friend limits and
 * tutorial and first-play status. It also holds the favorite selection and the class-match status.
 * Box slots report being at the cap and being over it as separate flags, for the normal box and
 * the reinforce box alike.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface ILoginUser : IUser
    {
        long BattleCoin { get; }
        string BattleNo { get; }
        bool CanApplyFriend { get; }
        ImmutableClassMatchStatusModel ClassMatch { get; }
        int CurrentFriend { get; }
        int CurrentNormalCard { get; }
        int CurrentReinforceCard { get; }
        int CurrentStamina { get; }
        string DisplayUserUqId { get; }
        long ExpProgress { get; }
        ImmutableFavoriteSelectionModel Favorite { get; }
        FirstPlayStatus FirstPlayStatus { get; }
        long Gold { get; }
        bool IsMaxNormalBoxSlot { get; }
        bool IsMaxReinforceBoxSlot { get; }
        bool IsMaxStamina { get; }
        bool IsOverMaxNormalBoxSlot { get; }
        bool IsOverMaxReinforceBoxSlot { get; }
        double JoinTime { get; }
        string LiliaStatus { get; }
        int LoginCount { get; }
        int MaxBoxSlot { get; }
        int MaxCost { get; }
        int MaxFriend { get; }
        int MaxRank { get; }
        int MaxStamina { get; }
        long NextRankExp { get; }
        string PvPBattleNo { get; }
        long ReverseCoin { get; }
        int Strength { get; }
        ImmutableSummaryModel Summary { get; }
        string TutorialStatus { get; }
        string UserUqId { get; }
        int VC { get; }
    }
}
