/*
 * Parses PvP battle results for the BW match, colosseum, cup and custom battle modes, and holds
 * the shared base for PvP campaigns. Each result model reads before and after counters from one
 * JSON node in its constructor and exposes an optional reward. The cup and custom models also
 * collect bonus points per type into a dictionary seeded with zeros. The campaign base reads its
 * name, session times and URLs, and decides usability and badge display from the API clock and the
 * tutorial state.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// Result of a BW match: play, win and today's win counts before and after, the days passed,
    /// and an optional reward.
    /// </summary>
    public class ImmutablePvPBWResultModel : AppModel
    {
        public ImmutablePvPBWResultModel()
        { }

        /// <summary>
        /// Parses at once; the parameterless constructor leaves every property at its default.
        /// </summary>
        public ImmutablePvPBWResultModel(JSONNode node)
        {
            Parse (node);
        }

        /// <summary>
        /// The flag is kept as a raw string here, unlike the colosseum result's enum.
        /// </summary>
        public string Flag { get; private set; }

        public string BWMatchID { get; private set; }

        /// <summary>
        /// Each before/after pair is read on its own; nothing here derives one from the other or
        /// checks them against each other.
        /// </summary>
        public int PlayCountBefore { get; private set; }

        public int PlayCountAfter { get; private set; }

        public int WinCountBefore { get; private set; }

        public int WinCountAfter { get; private set; }

        public int TodayWinCountBefore { get; private set; }

        public int TodayWinCountAfter { get; private set; }

        public int PassedDayCount { get; private set; }

        public ImmutableRewardModel Reward { get; private set; }

        /// <summary>
        /// True only when the response carried a usable "reward" node.
        /// </summary>
        public bool HasReward
        {
            get
            {
                return Reward != null;
            }
        }

        void Parse(JSONNode node)
        {
            Flag = ParseJSONValue<string>(node, "flag", string.Empty);
            BWMatchID = ParseJSONValue<string>(node, "bwmatch_id", string.Empty);
            PlayCountBefore = ParseJSONValue<int>(node, "play_cnt_before", 0);
            PlayCountAfter = ParseJSONValue<int>(node, "play_cnt_after", 0);
            WinCountBefore = ParseJSONValue<int>(node, "win_cnt_before", 0);
            WinCountAfter = ParseJSONValue<int>(node, "win_cnt_after", 0);
            TodayWinCountBefore = ParseJSONValue<int>(node, "today_win_cnt_before", 0);
            TodayWinCountAfter = ParseJSONValue<int>(node, "today_win_cnt_after", 0);
            // Reward is built only when "reward" passes ValidateJSONValue; otherwise it stays null
            // and HasReward is false.
            Reward = ValidateJSONValue(node, "reward") ? new ImmutableRewardModel(node["reward"]) : null;
            PassedDayCount = ParseJSONValue<int>(node, "day", 0);
        }
    }


    /// <summary>
    /// Colosseum result: the clear flag, win and play counts before and after, and an optional
    /// reward.
    /// </summary>
    public class ImmutablePvPColosseumResultModel : AppModel
    {
        /// <summary>
        /// Sets only Reward to null; the other properties keep their defaults.
        /// </summary>
        public ImmutablePvPColosseumResultModel()
        {
            Reward = null;
        }

        public ImmutablePvPColosseumResultModel(JSONNode node)
        {
            Parse(node);
        }

        public BattleFlag Flag { get; private set; }

        /// <summary>
        /// Any flag other than CLEARED, including the UNKNOWN fallback, counts as not cleared.
        /// </summary>
        public bool IsClear
        {
            get
            {
                return Flag == BattleFlag.CLEARED;
            }
        }

        public string ColosseumID { get; private set; }

        public int WinCountBefore { get; private set; }

        public int WinCountAfter { get; private set; }

        public int PlayCountBefore { get; private set; }

        public int PlayCountAfter { get; private set; }

        public ImmutableRewardModel Reward { get; private set; }

        public bool HasReward
        {
            get
            {
                return Reward != null;
            }
        }

        public override string ToString()
        {
            // Reward goes through its own ToString only when it is present.
            return string.Format("[ImmutablePvPColosseumResultModel: Flag={0}, IsClear={1}, ColosseumID={2}, WinCountBefore={3}, WinCountAfter={4}, PlayCountBefore={5}, PlayCountAfter={6}, Reward={7}, HasReward={8}]", Flag, IsClear, ColosseumID, WinCountBefore, WinCountAfter, PlayCountBefore, PlayCountAfter, Reward != null ? Reward.ToString() : null, HasReward);
        }

        void Parse(JSONNode node)
        {
            ColosseumID = ParseJSONValue<string>(node, "colosseum_id", string.Empty);
            WinCountBefore = ParseJSONValue<int>(node, "win_cnt_before", 0);
            WinCountAfter = ParseJSONValue<int>(node, "win_cnt_after", 0);
            PlayCountBefore = ParseJSONValue<int>(node, "play_cnt_before", 0);
            PlayCountAfter = ParseJSONValue<int>(node, "play_cnt_after", 0);
            Flag = ParseEnum<BattleFlag>(node, "flag", BattleFlag.UNKNOWN);
            Reward = ValidateJSONValue(node, "reward") ? new ImmutableRewardModel(node["reward"]) : null;
        }
    }

    /// <summary>
    /// Cup result: counters and points before and after, ranking, the opponent's earlier ranking,
    /// an optional reward, and points broken down by bonus type.
    /// </summary>
    public class ImmutablePvPCupResultModel : AppModel
    {
        /// <summary>
        /// This constructor leaves PointDetail null, so the bonus properties and TotalBonus need an
        /// instance built from JSON.
        /// </summary>
        public ImmutablePvPCupResultModel()
        {
            Reward = null;
        }

        public ImmutablePvPCupResultModel(JSONNode node)
        {
            // All four bonus types are seeded with 0 before Parse, so each bonus getter can index
            // the dictionary even when "point_detail" leaves out a type; Parse only overwrites
            // entries.
            PointDetail = new Dictionary<PointDetailEnum, int>
            {
                { PointDetailEnum.WIN, 0 },
                { PointDetailEnum.LOSE, 0 },
                { PointDetailEnum.CONTINUOUS_WIN_CNT, 0 },
                { PointDetailEnum.RANKING_DIFF, 0 }
            };

            Parse(node);
        }

        public string CupID { get; private set; }

        public int PlayCountBefore { get; private set; }

        public int PlayCountAfter { get; private set; }

        public int WinCountBefore { get; private set; }

        public int WinCountAfter { get; private set; }

        public int ContinuousWinCountBefore { get; private set; }

        public int ContinuousWinCountAfter { get; private set; }

        public int Ranking { get; private set; }

        public int PointBefore { get; private set; }

        /// <summary>
        /// PointBefore and PointAfter are totals sent by the server; the breakdown in PointDetail
        /// is kept separately and is not checked against their difference.
        /// </summary>
        public int PointAfter { get; private set; }

        public int OpponentRankingBefore { get; private set; }

        /// <summary>
        /// Sum of the four bonus entries. For example WIN 30, LOSE 0, CONTINUOUS_WIN_CNT 10 and
        /// RANKING_DIFF 5 give 45.
        /// </summary>
        public int TotalBonus
        {
            get {
                return BattleWinBonus + BattleLoseBonus + ContinuousWinCountBonus + RankDiffCountBonus;
            }
        }

        /// <summary>
        /// Filled from the "point_detail" array; any seeded type that the array does not mention
        /// stays 0.
        /// </summary>
        public Dictionary<PointDetailEnum, int> PointDetail { get; private set; }

        public int BattleWinBonus
        {
            get
            {
                return PointDetail[PointDetailEnum.WIN];
            }
        }

        public int BattleLoseBonus
        {
            get
            {
                return PointDetail[PointDetailEnum.LOSE];
            }
        }

        public int ContinuousWinCountBonus
        {
            get
            {
                return PointDetail[PointDetailEnum.CONTINUOUS_WIN_CNT];
            }
        }

        public int RankDiffCountBonus
        {
            get
            {
                return PointDetail[PointDetailEnum.RANKING_DIFF];
            }
        }

        public ImmutableRewardModel Reward { get; private set; }

        public bool HasReward
        {
            get
            {
                return Reward != null;
            }
        }

        /// <summary>
        /// PointDetail prints as the dictionary's type name, not its entries, because Dictionary
        /// does not override ToString.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[ImmutablePvPCupResultModel: CupID={0}, PlayCountBefore={1}, PlayCountAfter={2}, WinCountBefore={3}, WinCountAfter={4}, ContinuousWinCountBefore={5}, ContinuousWinCountAfter={6}, Ranking={7}, PointBefore={8}, PointAfter={9}, OpponentRankingBefore={10}, PointDetail={11}, BattleWinBonus={12}, BattleLoseBonus={13}, ContinuousWinCountBonus={14}, RankDiffCountBonus={15}, Reward={16}, HasReward={17}]", CupID, PlayCountBefore, PlayCountAfter, WinCountBefore, WinCountAfter, ContinuousWinCountBefore, ContinuousWinCountAfter, Ranking, PointBefore, PointAfter, OpponentRankingBefore, PointDetail, BattleWinBonus, BattleLoseBonus, ContinuousWinCountBonus, RankDiffCountBonus, Reward, HasReward);
        }

        void Parse(JSONNode node)
        {
            CupID = ParseJSONValue<string>(node, "cup_id", string.Empty);
            PlayCountBefore = ParseJSONValue<int>(node, "play_cnt_before", 0);
            PlayCountAfter = ParseJSONValue<int>(node, "play_cnt_after", 0);
            WinCountBefore = ParseJSONValue<int>(node, "win_cnt_before", 0);
            WinCountAfter = ParseJSONValue<int>(node, "win_cnt_after", 0);
            ContinuousWinCountBefore = ParseJSONValue<int>(node, "continuous_win_cnt_before", 0);
            ContinuousWinCountAfter = ParseJSONValue<int>(node, "continuous_win_cnt_after", 0);
            Ranking = ParseJSONValue<int>(node, "ranking", 0);
            PointBefore = ParseJSONValue<int>(node, "point_before", 0);
            PointAfter = ParseJSONValue<int>(node, "point_after", 0);
            OpponentRankingBefore = ParseJSONValue<int>(node, "opponent_ranking_before", 0);
            Reward = ValidateJSONValue(node, "reward") ? new ImmutableRewardModel(node["reward"]) : null;

            // Each child of "point_detail" needs both "type" and "point". The type is upper-cased
            // because Enum.IsDefined and Enum.Parse match names case-sensitively. Example:
            // {"type":"win","point":30} sets PointDetail[WIN] to 30, while an unknown type is
            // skipped instead of throwing. If a type appears twice, the later point wins.
            if (ValidateJSONValue(node, "point_detail"))
            {
                foreach (var childNode in node["point_detail"].Childs)
                {
                    if (ValidateJSONValue(childNode, "type"))
                    {
                        var type = childNode["type"].Value.ToUpperInvariant();
                        if (ValidateJSONValue(childNode, "point") && Enum.IsDefined(typeof(PointDetailEnum), type))
                        {
                            PointDetail[(PointDetailEnum)Enum.Parse(typeof(PointDetailEnum), type)] = childNode["point"].AsInt;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Custom battle result, shaped like the cup result but without a ranking-difference bonus.
    /// </summary>
    public class ImmutablePvPCustomBattleResultModel : AppModel
    {
        public ImmutablePvPCustomBattleResultModel()
        {
        }

        public ImmutablePvPCustomBattleResultModel(JSONNode node)
        {
            // Seeds three bonus types with 0. A RANKING_DIFF entry in the JSON would still be
            // written by Parse, but it is left out of TotalBonus.
            PointDetail = new Dictionary<PointDetailEnum, int>
            {
                { PointDetailEnum.WIN, 0 },
                { PointDetailEnum.LOSE, 0 },
                { PointDetailEnum.CONTINUOUS_WIN_CNT, 0 }
            };

            Parse(node);
        }

        public string CustomBattleID { get; private set; }

        public int PlayCountBefore { get; private set; }

        public int PlayCountAfter { get; private set; }

        public int WinCountBefore { get; private set; }

        public int WinCountAfter { get; private set; }

        public int ContinuousWinCountBefore { get; private set; }

        public int ContinuousWinCountAfter { get; private set; }

        public int Ranking { get; private set; }

        public int PointBefore { get; private set; }

        public int PointAfter { get; private set; }

        public int OpponentRankingBefore { get; private set; }

        public int TotalBonus
        {
            get
            {
                // Example: WIN 20, LOSE 0 and CONTINUOUS_WIN_CNT 5 give 25.
                return BattleWinBonus + BattleLoseBonus + ContinuousWinCountBonus;
            }
        }

        /// <summary>
        /// The getters here read only the three seeded types.
        /// </summary>
        public Dictionary<PointDetailEnum, int> PointDetail { get; private set; }

        public int BattleWinBonus
        {
            get
            {
                return PointDetail[PointDetailEnum.WIN];
            }
        }

        public int BattleLoseBonus
        {
            get
            {
                return PointDetail[PointDetailEnum.LOSE];
            }
        }

        public int ContinuousWinCountBonus
        {
            get
            {
                return PointDetail[PointDetailEnum.CONTINUOUS_WIN_CNT];
            }
        }

        public override string ToString()
        {
            return string.Format("[ImmutablePvPCupResultModel: CupID={0}, PlayCountBefore={1}, PlayCountAfter={2}, WinCountBefore={3}, WinCountAfter={4}, ContinuousWinCountBefore={5}, ContinuousWinCountAfter={6}, Ranking={7}, PointBefore={8}, PointAfter={9}, OpponentRankingBefore={10}, PointDetail={11}, BattleWinBonus={12}, BattleLoseBonus={13}, ContinuousWinCountBonus={14}]", CustomBattleID, PlayCountBefore, PlayCountAfter, WinCountBefore, WinCountAfter, ContinuousWinCountBefore, ContinuousWinCountAfter, Ranking, PointBefore, PointAfter, OpponentRankingBefore, PointDetail, BattleWinBonus, BattleLoseBonus, ContinuousWinCountBonus);
        }

        void Parse(JSONNode node)
        {
            CustomBattleID = ParseJSONValue<string>(node, "cup_id", string.Empty);
            PlayCountBefore = ParseJSONValue<int>(node, "play_cnt_before", 0);
            PlayCountAfter = ParseJSONValue<int>(node, "play_cnt_after", 0);
            WinCountBefore = ParseJSONValue<int>(node, "win_cnt_before", 0);
            WinCountAfter = ParseJSONValue<int>(node, "win_cnt_after", 0);
            ContinuousWinCountBefore = ParseJSONValue<int>(node, "continuous_win_cnt_before", 0);
            ContinuousWinCountAfter = ParseJSONValue<int>(node, "continuous_win_cnt_after", 0);
            Ranking = ParseJSONValue<int>(node, "ranking", 0);
            PointBefore = ParseJSONValue<int>(node, "point_before", 0);
            PointAfter = ParseJSONValue<int>(node, "point_after", 0);
            OpponentRankingBefore = ParseJSONValue<int>(node, "opponent_ranking_before", 0);

            // Same rules as the cup result: the type is upper-cased, it must be a defined enum
            // name, a "point" key is required, and later duplicates overwrite earlier ones.
            if (ValidateJSONValue(node, "point_detail"))
            {
                foreach (var childNode in node["point_detail"].Childs)
                {
                    if (ValidateJSONValue(childNode, "type"))
                    {
                        var type = childNode["type"].Value.ToUpperInvariant();
                        if (ValidateJSONValue(childNode, "point") && Enum.IsDefined(typeof(PointDetailEnum), type))
                        {
                            PointDetail[(PointDetailEnum)Enum.Parse(typeof(PointDetailEnum), type)] = childNode["point"].AsInt;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Base for PvP campaigns that reads the common fields in its constructor. CampaignType, Id and
    /// TutorialStatusBit have protected setters and are left for subclasses to fill.
    /// </summary>
    public abstract class AbstractPvPCampaignModel : AppModel, IPvPCampaignModel
    {
        /// <summary>
        /// Parse is virtual and runs from here, so a subclass override executes before the subclass
        /// constructor body and must not rely on state set there.
        /// </summary>
        public AbstractPvPCampaignModel(JSONNode node)
        {
            Parse(node);
        }

        public PvPCampaignType CampaignType
        {
            get;
            protected set;
        }

        public string Id
        {
            get;
            protected set;
        }

        public string Name
        {
            get;
            private set;
        }

        public double BattleFromTime
        {
            get;
            private set;
        }

        public double BattleToTime
        {
            get;
            private set;
        }

        public string UIFlag
        {
            get;
            private set;
        }

        public string BannerURL
        {
            get;
            private set;
        }

        public string CampaignURL
        {
            get;
            private set;
        }

        /// <summary>
        /// NONE means no tutorial check applies to the badge.
        /// </summary>
        public TutorialStatusBit TutorialStatusBit
        {
            get;
            protected set;
        }

        /// <summary>
        /// Usable while the API clock reports being inside the battle time window.
        /// </summary>
        public virtual bool Usable()
        {
            return APIClock.Instance.IsInSession(BattleFromTime, BattleToTime);
        }

        /// <summary>
        /// With no tutorial bit the badge follows usability alone. Otherwise it also needs the
        /// value stored for that bit to differ from UIFlag, so the badge disappears once the two
        /// match.
        /// </summary>
        public virtual bool RequiredDisplayBadge()
        {
            if (TutorialStatusBit == TutorialStatusBit.NONE)
            {
                return Usable();
            }
            // Example: with UIFlag "a" and stored value "a" this gives false even during the
            // session; with stored value "b" it gives true while usable.
            return Usable() && TutorialHelper.ValueAt(TutorialStatusBit) != UIFlag;
        }

        /// <summary>
        /// Maps the campaign's fields onto a new banner model on each call: the banner and campaign
        /// URLs, the time window, and the name as description.
        /// </summary>
        public virtual IBanner GetBannerModel()
        {
            return new BannerModel
            {
                BannerUrl = BannerURL,
                WebUrl = CampaignURL,
                ToTime = BattleToTime,
                FromTime = BattleFromTime,
                Description = Name
            };
        }

        /// <summary>
        /// An override that skips base leaves the name, times, UI flag and URLs unset.
        /// </summary>
        protected virtual void Parse(JSONNode node)
        {
            Name = ParseJSONValue<string>(node, "name", null);
            BattleFromTime = ParseJSONValue<double>(node, "battle_from_time", 0);
            BattleToTime = ParseJSONValue<double>(node, "battle_to_time", 0);
            UIFlag = ParseJSONValue<string>(node, "ui_flag", null);
            BannerURL = ParseJSONValue<string>(node, "banner_url", null);
            // CampaignURL is read from "cp_url" and becomes the banner's web URL.
            CampaignURL = ParseJSONValue<string>(node, "cp_url", null);
        }
    }
}
