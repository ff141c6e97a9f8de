/*
 * Describes a battle area for display and entry, all read-only: its schedule with FromTime and
 * ToTime as doubles, deck and entry rules, bonus list, rewards and ranking thresholds. It also
 * carries kind flags for quest, event, bonus and colosseum areas, and presentation data such as
 * the banner, BGM and name. IBattleWorld and ICustomBattleArea build on it.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace EvdeMex.App.ReversiD.Main.Interfaces
{
    public interface IBattleArea
    {
        Tribe AreaBossTribe { get; }
        string BannerId { get; }
        string BattleBgm { get; }
        BattleType BattleType { get; }
        ImmutableBonusListModel BonusList { get; }
        string ColosseumShortId { get; }
        ImmutableBattleScheduleModel CurrentSchedule { get; }
        IDeckRule DeckRule { get; }
        int DefaultStamina { get; }
        ImmutableEntryRuleModel EntryRule { get; }
        Env Env { get; }
        BattleEventType EventType { get; }
        BattleFlag Flag { get; }
        double FromTime { get; }
        string HowToUnlock { get; }
        string Id { get; }
        bool IsBonusArea { get; }
        bool IsCleared { get; }
        bool IsCupColosseum { get; }
        bool IsDairyColosseum { get; }
        bool IsEvent { get; }
        bool IsQuest { get; }
        /// <summary>
        /// MapList stays a raw SimpleJSON array instead of a typed model, so callers read its
        /// entries themselves.
        /// </summary>
        JSONArray MapList { get; }
        int MaxStageCount { get; }
        string Name { get; }
        int No { get; }
        bool NotificationEnabled { get; }
        long Ranking { get; }
        List<ImmutableRankingThresholdModel> RankingThresholds { get; }
        ImmutableRecommendEntryRuleModel RecommendEntryRule { get; }
        List<ImmutableRewardModel> Rewards { get; }
        ImmutableBattleScheduleListModel ScheduleList { get; }
        string StageSelectClick { get; }
        string TargetWorldId { get; }
        double ToTime { get; }
        int WinCount { get; }
    }
}
