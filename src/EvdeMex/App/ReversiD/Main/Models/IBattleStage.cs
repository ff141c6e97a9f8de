/*
 * One stage of a battle: its id, name and number, deck and entry rules, reward, two wave counts,
 * and flags for clear, boss, last stage, retry and notifications. It also reports a count of
 * friends who cleared it.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Models;

namespace EvdeMex.App.ReversiD.Main.Models
{
    public interface IBattleStage
    {
        int ClearFriendsCount { get; }
        IDeckRule DeckRule { get; }
        ImmutableEntryRuleModel EntryRule { get; }
        BattleFlag Flag { get; }
        string Id { get; }
        bool IsBoss { get; }
        bool IsClear { get; }
        bool IsLastStage { get; }
        bool IsRetryEnable { get; }
        string Name { get; }
        int No { get; }
        bool NotificationEnabled { get; }
        ImmutableRewardModel Reward { get; }
        int Waves { get; }
        int WavesWithExtra { get; }
    }
}
