/*
 * Parses a JSON array into an ordered list of battle schedule entries, each holding a term type
 * and a start and end time. Every lookup walks the list in the order the JSON gave. GetNow picks
 * the first entry the shared APIClock reports as in session. GetNext and GetNextDayFirstBattleTerm
 * scan forward from a given entry. The first BATTLE entry serves as day zero for counting elapsed
 * days. A null node gives an empty list instead of failing.
 */
using EvdeMex.App.ReversiD.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Models
{
    /// <summary>
    /// 対戦スケジュールのリスト
    /// </summary>
    public class ImmutableBattleScheduleListModel : AppModel
    {
        /// <summary>
        /// The constructor always leaves this non-null, though possibly empty.
        /// </summary>
        protected List<ImmutableBattleScheduleModel> mList;
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="node"></param>
        /// <exception cref="NullReferenceException"><paramref name="node"/>がnull</exception>
        public ImmutableBattleScheduleListModel(SimpleJSON.JSONNode node)
        {
            this.Parse(node);
        }

        /// <summary>
        /// 件数
        /// </summary>
        public int Count { get { return this.mList == null ? 0 : this.mList.Count; } }

        /// <summary>
        /// 現在のスケジュールを返す
        /// </summary>
        /// <returns></returns>
        public ImmutableBattleScheduleModel GetNow()
        {
            if (this.mList == null)
            {
                return null;
            }

            // Returns the first entry whose InSession is true. If entries overlap, the one earlier
            // in the list wins. Returns null when none is in session.
            return this.mList.FirstOrDefault(schedule => schedule.InSession);
        }

        /// <summary>
        /// 現在のスケジュールの次のスケジュールを返す
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        public ImmutableBattleScheduleModel GetNext(ImmutableBattleScheduleModel current)
        {
            // A null current returns null before the list is touched.
            if (current == null)
            {
                return null;
            }

            bool isNext = false;
            foreach (var schedule in this.mList)
            {
                if (isNext)
                {
                    return schedule;
                }

                // The scan returns the entry right after the first one that compares == to
                // current. For example, with the list [A, B, C], current B gives C, while current
                // C, or a schedule not in the list, gives null.
                if (schedule == current)
                {
                    isNext = true;
                }
            }

            return null;
        }


        /// <summary>
        /// 指定したターム型のスケジュールを返す
        /// </summary>
        /// <param name="targetTerm"></param>
        /// <returns></returns>
        public ImmutableBattleScheduleModel GetSchedule(BattleScheduleTerm targetTerm)
        {
            // Returns the first entry with the given term, or null when there is none.
            foreach (var schedule in this.mList)
            {
                if (schedule.Term == targetTerm)
                {
                    return schedule;
                }
            }

            return null;
        }

        /// <summary>
        /// 対戦可能な最初のターム型のスケジュールを返す
        /// </summary>
        /// <returns></returns>
        public ImmutableBattleScheduleModel GetFirstBattleTerm()
        {
            if (this.mList == null)
            {
                return null;
            }

            // Only BATTLE terms count. GetLastBattleTerm below uses the same filter but takes the
            // last match.
            return this.mList.FirstOrDefault(schedule => schedule.Term == BattleScheduleTerm.BATTLE);
        }

        /// <summary>
        /// 対戦可能な最後のターム型のスケジュールを返す
        /// </summary>
        /// <returns></returns>
        public ImmutableBattleScheduleModel GetLastBattleTerm()
        {
            if (this.mList == null)
            {
                return null;
            }

            return this.mList.LastOrDefault(schedule => schedule.Term == BattleScheduleTerm.BATTLE);
        }

        /// <summary>
        /// 最初の対戦日から何日経過したかを返す
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public int GetViaDaysFromFirstBattleTerm(double target)
        {
            // Without any BATTLE term the result is 0.
            ImmutableBattleScheduleModel firstBattleTerm = this.GetFirstBattleTerm();
            if (firstBattleTerm == null)
            {
                return 0;
            }

            // Days from the first BATTLE start to target, as computed by
            // DateTimeUtils.GetViaDaysByJapan, clamped at 0. A target before the first battle
            // therefore also gives 0.
            return Mathf.Max(0, EvdeMex.App.ReversiD.Utils.DateTimeUtils.GetViaDaysByJapan(firstBattleTerm.FromTime, target));
        }

        /// <summary>
        /// 次の日の一番最初のターム型スケジュールを返す
        /// </summary>
        public ImmutableBattleScheduleModel GetNextDayFirstBattleTerm()
        {
            // Without a current schedule there is no reference point, so the result is null.
            ImmutableBattleScheduleModel currentTerm = GetNow();
            if (currentTerm == null)
            {
                return null;
            }

            bool isNext = false;
            ImmutableBattleScheduleModel firstBattleTerm = this.GetFirstBattleTerm();
            int currentTermDayCount = this.GetViaDaysFromFirstBattleTerm(currentTerm.FromTime);
            // When the current entry starts before the first BATTLE entry, its day count would
            // already be clamped to 0, and a BATTLE on day 0 would then never be greater. Setting
            // -1 lets that day-0 battle qualify.
            if (firstBattleTerm != null && firstBattleTerm.FromTime > currentTerm.FromTime)
            {
                currentTermDayCount = -1;
            }

            foreach (var schedule in this.mList)
            {
                // After current, this returns the first BATTLE entry whose day count exceeds the
                // current one. For example, with current on day 1, later day-1 battles are skipped
                // and the first day-2 battle is returned.
                if (isNext && schedule.Term == BattleScheduleTerm.BATTLE && (this.GetViaDaysFromFirstBattleTerm(schedule.FromTime) > currentTermDayCount))
                {
                    return schedule;
                }

                if (schedule == currentTerm)
                {
                    isNext = true;
                }
            }

            return null;
        }

        /// <summary>
        /// パース
        /// </summary>
        /// <param name="node"></param>
        /// <exception cref="NullReferenceException"><paramref name="node"/>がnull</exception>
        /// <remarks>nodeはnullになる場合がある（サーバ側の不具合が発生している時）</remarks>
        private void Parse(SimpleJSON.JSONNode node)
        {
            // 未初期化状態にもありえる
            this.mList = new List<ImmutableBattleScheduleModel>();
            // A null node leaves the list empty, so Count is 0 and every lookup returns null.
            if (node == null)
            {
                return;
            }


            // Each array child becomes one schedule, in array order. Select is lazy, but AddRange
            // enumerates it at once, so all models are built here.
            IEnumerable<ImmutableBattleScheduleModel> list = node.AsArray.Childs.Select(item => new ImmutableBattleScheduleModel(item));
            this.mList.AddRange(list);
        }
    }

    /// <summary>
    /// 対戦スケジュールのモデル
    /// </summary>
    public class ImmutableBattleScheduleModel : AppModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="node"></param>
        /// <exception cref="NullReferenceException"><paramref name="node"/>がnull</exception>
        public ImmutableBattleScheduleModel(SimpleJSON.JSONNode node)
        {
            this.Parse(node);
        }

        /// <summary>
        /// ターム型
        /// </summary>
        public BattleScheduleTerm Term { get; private set; }

        /// <summary>
        /// 開始時刻
        /// </summary>
        /// <seealso cref="APITime.ToUnixEpochMilliseconds"/>
        public double FromTime { get; private set; }

        /// <summary>
        /// 終了時刻
        /// </summary>
        /// <seealso cref="APITime.ToUnixEpochMilliseconds"/>
        public double ToTime { get; private set; }

        /// <summary>
        /// 現在、スケジュール中かを判定する
        /// </summary>
        /// <remarks>サーバ側からの時刻と一致していないとダメ</remarks>
        public bool InSession
        {
            get
            {
                // Evaluated anew on each read from the shared APIClock, so which entry GetNow
                // returns can change as time passes.
                return APIClock.Instance.IsInSession(this.FromTime, this.ToTime);
            }
        }

        /// <summary>
        /// パース
        /// </summary>
        /// <param name="node"></param>
        /// <exception cref="NullReferenceException"><paramref name="node"/>がnull</exception>
        private void Parse(SimpleJSON.JSONNode node)
        {
            // When keys are absent, Term is UNKNOWN and both times are 0.
            this.Term = ParseEnum(node, "term", BattleScheduleTerm.UNKNOWN);
            this.FromTime = ParseJSONValue<double>(node, "from_time", 0);
            this.ToTime = ParseJSONValue<double>(node, "to_time", 0);
        }
    }
}
