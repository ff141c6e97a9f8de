/*
 * Static helpers that read an IBattleArea (quest, cup, BWMATCH, colosseum or custom battle) to
 * answer screen questions. They tell whether the area is open now, track reward progress by
 * comparing each reward's NeedWinCount with WinCount, and give banner bundle ids and caption
 * prefixes from the current schedule term. They also tell whether decks may be edited, compute
 * stamina after bonuses, find the cup title by ranking and pick the BGM. Most members return a
 * neutral value (false, 0, null or an empty string) for a null area or a missing reward or
 * schedule list, and otherwise hand off to the area's ScheduleList, BonusHelper or APIClock.
 */
using System.Collections.Generic;
using System.Linq;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    //激闘可能地域のヘルパー
    public static class BattleAreaHelper
    {
        /// <summary>
        /// 通常クエストか、期間内のカップ戦にチャレンジ可能かどうか
        /// </summary>
        public static bool IsInSessionNow(IBattleArea area)
        {
            if (area == null)
                return false;
            // Quests count as open whenever the area exists; CUP and BWMATCH areas are open while
            // ScheduleList has a current entry, and every other type by its FromTime to ToTime
            // window on APIClock.
            if (area.IsQuest)
                return true;

            if (area.BattleType == BattleType.CUP || area.BattleType == BattleType.BWMATCH)
            {
                return area.ScheduleList.GetNow() != null;
            }

            return APIClock.Instance.IsInSession(area.FromTime, area.ToTime);
        }

        /// <summary>
        /// 報酬を受け取るために必要な勝利数。0は必要数不明
        /// </summary>
        public static int GetDisplayNeedWinCount(IBattleArea area, int rewardIndex)
        {
            if (area == null || rewardIndex < 0)
                return 0;

            if(area.Rewards == null)
                    return 0;

            var max = area.Rewards.Count;
            if (max <= rewardIndex)
                return 0;

            var reward = area.Rewards[rewardIndex];
            // A zero NeedWinCount has no stated count, so the display borrows the previous
            // reward's count plus one, or 1 for the first reward: counts [3, 0] show 4 for index
            // 1. Only one step back is used, so two zeros in a row show 1.
            if (reward.NeedWinCount != 0)
                return reward.NeedWinCount;

            if (rewardIndex == 0)
                return 1;

            return area.Rewards[rewardIndex - 1].NeedWinCount + 1;
        }

        /// <summary>
        /// クエストやカップ戦にて、次に受け取れる報酬の番号
        /// </summary>
        public static int GetProgressRewardIndex(IBattleArea area)
        {
            if (area == null)
                return 0;

            if(area.Rewards == null)
                return 0;

            var rewardCnt = area.Rewards.Count;
            var ret = rewardCnt;
            // Returns the first reward that has a zero count or needs more wins than WinCount:
            // with needs [1, 3, 5] and 3 wins it returns 2, and when every reward is reached it
            // returns the reward count.
            for (int i = 0; i < rewardCnt; i++)
            {
                var r = area.Rewards[i];
                //クイック受け取り、退場時のもらえる報酬
                if (r.NeedWinCount == 0 || r.NeedWinCount > area.WinCount)
                {
                    ret = i;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// クエストやカップ戦にて、最大の報酬を受け取ったかどうか
        /// </summary>
        public static bool IsAllRewardsReceived(IBattleArea area)
        {
            if (area == null)
                return false;

            if (area.Rewards == null || area.Rewards.Count == 0)
                return false;


            // Only the last reward decides: done once WinCount reaches its count, and never when
            // that count is zero.
            var max = area.Rewards.Last().NeedWinCount;
            //クイック受け取り、退場時
            if (max == 0)
                return false;

            return max <= area.WinCount;
        }

        /// <summary>
        /// 次の報酬を受け取るまでに必要な勝利数
        /// </summary>
        public static int RestNeedWonForProgressReward(IBattleArea area)
        {
            if (area == null)
                return 0;

            if(area.Rewards == null)
                return 0;

            var max = area.Rewards.Count;
            // Past the last reward nothing is left, so 0; a zero-count reward reports 1; otherwise
            // the gap, e.g. need 5 with 3 wins gives 2, which is at least 1 because the index was
            // chosen where the need exceeds the wins.
            var rewardIndex = GetProgressRewardIndex(area);
            if (max <= rewardIndex)
                return 0;

            //Exitの場合
            if (area.Rewards[rewardIndex].NeedWinCount == 0)
                return 1;

            return area.Rewards[rewardIndex].NeedWinCount - area.WinCount;
        }


        /// <summary>
        /// クエストやカップ戦の画像バンドルID
        /// </summary>
        public static string GetBannerBundleId(IBattleArea area)
        {
            if (area == null)
                return null;
            // Any battle type without its own rule below keeps the plain area Id.
            var bundleId = area.Id;
            if (area.IsQuest)
            {
                bundleId = GetBannerBundleIdFromQuestArea(area);
            }
            else if (area.BattleType == BattleType.COLOSSEUM)
            {
                bundleId = GetBannerBundleIdFromColosseumArea(area);
            }
            else if (area.BattleType == BattleType.CUP)
            {
                bundleId = GetBannerBundleIdByTerm(area);
            }
            else if (area.BattleType == BattleType.BWMATCH)
            {
                bundleId = GetBannerBundleIdByTerm(area);
            }

            return bundleId;
        }

        /// <summary>
        /// イベント系の画像に付けるメッセージ
        /// </summary>
        public static string GetBannerMessagePrefix(IBattleArea area)
        {
            var prefix = string.Empty;
            if (area == null)
                return prefix;

            // Scheduled types are checked before IsEvent, so such an area takes its caption from
            // the schedule term; a missing current schedule becomes UNKNOWN and falls to the
            // default branch, which chooses by whether ToTime is set. Quests and all other types
            // get an empty prefix.
            if (area.BattleType == BattleType.CUP || area.BattleType == BattleType.BWMATCH || area.BattleType == BattleType.CUSTOM_BATTLE)
            {
                var curSchedule = area.CurrentSchedule;  //現在のスケジュール
                var curTerm = curSchedule?.Term ?? BattleScheduleTerm.UNKNOWN;
                switch (curTerm)
                {
                    case BattleScheduleTerm.ENTRY:
                        prefix = "參加報名中";
                        break;
                    case BattleScheduleTerm.PREPARATION:
                        prefix = "準備中";
                        break;
                    case BattleScheduleTerm.BATTLE:
                    case BattleScheduleTerm.TRUCE:
                        prefix = "開放日期";
                        break;
                    case BattleScheduleTerm.TOTALIZATION:
                        prefix = "結算中";
                        break;
                    case BattleScheduleTerm.RESULT:
                        prefix = "結果發表中";
                        break;
                    default:
                        if (area.ToTime > 0)
                            prefix = "開放日期";
                        else
                            prefix = "未達開放日期";
                        break;
                }
            }
            else if (area.IsEvent)
            {
                prefix = "開放日期";
            }
            else if (area.IsQuest)
            {
                prefix = string.Empty;
            }

            return prefix;
        }

        /// <summary>
        /// カードの組み合わせを編集できるかどうか
        /// </summary>
        public static bool EditableDeckTerm(IBattleArea area)
        {
            if (area == null)
                return false;

            var schedule = GetScheduleNow(area);
            if (schedule == null)
                return false;

            // Decks can be edited in PREPARATION, BATTLE and TRUCE only; no current schedule, or
            // any other term, gives false.
            switch (schedule.Term)
            {
                case BattleScheduleTerm.PREPARATION:
                case BattleScheduleTerm.BATTLE:
                case BattleScheduleTerm.TRUCE:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// 激闘に必要なスタミナ
        /// </summary>
        public static int GetBattleStaminaNow(IBattleArea area)
        {
            if (area == null)
                return 0;

            // Applies the area's bonus list to its default stamina through BonusHelper.
            return BonusHelper.GetRequiredStamina(area.DefaultStamina, area.BonusList);
        }

        public static int GetStageStaminaNow(BattleAreaModel area, int stageIndex)
        {
            if (area == null)
                return 0;

            // An index at or past StageCount gives 0 instead of reading a stage.
            if (area.StageCount <= stageIndex)
                return 0;

            var stamina = area.GetStageAt(stageIndex).Stamina;
            return BonusHelper.GetRequiredStamina(stamina, area.BonusList);
        }

        public static CupTitleId GetProgressCupTitleId(IBattleArea area)
        {
            //カップ戦 のみがランキング
            if (area.BattleType != BattleType.CUP)
                return CupTitleId.UNKNOWN;

            var titleId = CupTitleId.UNKNOWN;

            //ランキング無
            if (area.Ranking <= 0)
                return titleId;

            // FirstOrDefault is used for its side effect: the predicate records the title of the
            // first threshold whose inclusive From to To range holds the ranking, and the returned
            // threshold is discarded. A 1 to 10 threshold matches ranking 7, and a ranking outside
            // every range keeps UNKNOWN.
            area.RankingThresholds.FirstOrDefault((threshold) =>
            {
                var ret = threshold.From <= area.Ranking && threshold.To >= area.Ranking;
                if (ret)
                    titleId = threshold.TitleId;

                return ret;
            });

            return titleId;
        }

        public static bool ExistHalfStaminaBonusNow(ImmutableBonusListModel bonusList)
        {
            if (bonusList == null)
                return false;

            return bonusList.ExistHalfStaminaBonusNow();
        }

        /// <summary>
        /// 現在のスケジュールを取得
        /// </summary>
        public static ImmutableBattleScheduleModel
            GetScheduleNow(IBattleArea area)
        {
            if (area == null)
                return null;

            if (area.ScheduleList == null)
                return null;

            return area.ScheduleList.GetNow();
        }

        public static ImmutableBattleScheduleModel
            GetNextBattleSchedule(IBattleArea area, ImmutableBattleScheduleModel schedule)
        {
            // The schedule getters below return null for a missing area, schedule list or given
            // schedule, and otherwise hand off to ScheduleList.
            if (area == null)
                return null;
            if (area.ScheduleList == null || schedule == null)
                return null;

            return area.ScheduleList.GetNext(schedule);
        }

        public static ImmutableBattleScheduleModel
            GetNextDayFirstBattleTermSchedule(IBattleArea area)
        {
            if (area == null)
                return null;
            if (area.ScheduleList == null)
                return null;

            return area.ScheduleList.GetNextDayFirstBattleTerm();
        }

        public static ImmutableBattleScheduleModel
            GetTargetTermSchedule(IBattleArea area, BattleScheduleTerm targetterm)
        {
            if (area == null)
                return null;
            if (area.ScheduleList == null)
                return null;

            return area.ScheduleList.GetSchedule(targetterm);
        }


        public static string GetEventBGM<T>(List<T> list) where T : IBattleArea
        {
            if (list == null)
                return ApplicationUtils.GetHomeBGM();
            
            bool isEventPeriod = false;
            // Only the first CUP area in the list counts: while it has a current schedule in any
            // term but RESULT the fixed event track plays, otherwise the home BGM.
            var cup = list.FirstOrDefault(area => area.BattleType == BattleType.CUP);
            if (cup != null)
            {
                var schedule = GetScheduleNow(cup);
                isEventPeriod = schedule != null && schedule.Term != BattleScheduleTerm.RESULT;
            }
            return isEventPeriod ? "mus017" : ApplicationUtils.GetHomeBGM();
        }

        /// <summary>
        /// クエスト70001の場合 バンドルID=q70001
        /// </summary>
        private static string GetBannerBundleIdFromQuestArea(IBattleArea area)
        {
            return "q" + area.Id;
        }

        private static string GetBannerBundleIdFromColosseumArea(IBattleArea area)
        {
            // A set BannerId takes precedence over ColosseumShortId.
            if (!string.IsNullOrEmpty(area.BannerId))
                return area.BannerId;
            return area.ColosseumShortId;
        }

        private static string GetBannerBundleIdByTerm(IBattleArea area)
        {
            var schedule = area.CurrentSchedule;
            BattleScheduleTerm term = BattleScheduleTerm.UNKNOWN;
            // With no current schedule, a set ToTime counts as BATTLE and otherwise the term stays
            // UNKNOWN; TRUCE then shares the BATTLE banner.
            if (schedule == null)
            {
                if (area.ToTime > 0)
                    term = BattleScheduleTerm.BATTLE;
            }
            else
            {
                term = schedule.Term;
            }

            if (term == BattleScheduleTerm.TRUCE)
                term = BattleScheduleTerm.BATTLE;
            // The term's enum name in lower case becomes the suffix after an underscore, so ENTRY
            // gives the area Id followed by _entry.
            string postfix = term.ToString().ToLowerInvariant();
            return area.Id + "_" + postfix;
        }
    }
}
