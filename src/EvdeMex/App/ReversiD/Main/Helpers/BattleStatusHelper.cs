/*
 * Keeps the player's battle transition status and tells subscribers each time it is refreshed.
 * CheckStatus asks BattleTransition.GetStatus with the user session and yields until the callback
 * arrives. UpdateStatus then stores the value and raises mStatusEvent. The two polling loops
 * repeat that check with a wait between runs: one until a non-ERROR status arrives, which it
 * passes to a callback, and one until the status is NORMAL. Each loop restarts itself by calling
 * its own start method, and every start stops the task held in mPoolingTask, so only one loop runs
 * at a time. The penalty and alert properties are all derived from Status.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    /// <summary>
    /// バトルにおける状態を保持するヘルパ
    /// ・通常バトルが実行できるのかどうかのステータス
    /// ・ポーリングでステータスを監視
    /// </summary>
    public static class BattleStatusHelper
    {
        /// <summary>
        /// It starts with an empty handler that can never be removed, so invoking it in
        /// DispatchEvent is never a null call, even with no subscribers.
        /// </summary>
        private static event EventHandler<BattleStatusEventArgs> mStatusEvent = (sender, e) => { };

        // ホームから押さされた時の状態を保持（ホーム画面に帰った時のアラートを表示させるか
        public static bool IsDisplayedHomePenaltyPvPAlert { get; set; }
        public static bool IsDisplayedHomePenaltyCompleteAlert { get; set; }

        /// <summary>
        /// This is true when the status is TO_PVP and the complete alert has not yet been shown
        /// since the flag was last cleared.
        /// </summary>
        public static bool HomePenaltyPvPCompleteAlertRequired
        {
            get { return !IsDisplayedHomePenaltyCompleteAlert && StatusToPvP; }
        }

        /// <summary>
        /// This is true when any of the four PvP restriction statuses holds and the penalty alert
        /// has not yet been shown.
        /// </summary>
        public static bool HomePenaltyPvPAlertRequired
        {
            get { return !IsDisplayedHomePenaltyPvPAlert && IsPvPPenalty; }
        }

        /// <summary>
        /// 現在ステータス
        /// </summary>
        public static TransitionStatus Status { get; private set; }

        /// <summary>
        /// The estimate is read from BattleTransition on every access; nothing is cached here.
        /// </summary>
        public static double BattleEndTime
        {
            get
            {
                var time = BattleTransition.Instance.BattleEndTimeEstimate;
                return time;
            }
        }

        /// <summary>
        /// ステータスポーリング中であるか
        /// </summary>
        public static bool Pooling
        {
            // This is true from a start call until StopPolling clears the field.
            get { return mPoolingTask != null; }
        }

        /// <summary>
        /// 通常の戦闘を実施できるか
        /// </summary>
        public static bool StatusNormal
        {
            get { return Status == TransitionStatus.NORMAL; }
        }

        /// <summary>
        /// クエスト中
        /// </summary>
        public static bool StatusToQuest
        {
            get { return Status == TransitionStatus.TO_QUEST; }
        }

        public static bool StatusToPvP
        {
            get { return Status == TransitionStatus.TO_PVP; }
        }

        public static bool IsPvPPenalty
        {
            // Only the four RESTRICTION_* statuses count; TO_PVP, TO_QUEST and ERROR are not
            // penalties.
            get { return IsFriendBattlePenalty || IsClassMatchPenalty || IsColosseumPenalty || IsCupPenalty; }
        }

        public static bool IsFriendBattlePenalty
        {
            get { return Status == TransitionStatus.RESTRICTION_FRIENDS; }
        }

        public static bool IsClassMatchPenalty
        {
            get { return Status == TransitionStatus.RESTRICTION_CLASSMATCH; }
        }

        public static bool IsColosseumPenalty
        {
            get { return Status == TransitionStatus.RESTRICTION_COLOSSEUM; }
        }

        public static bool IsCupPenalty
        {
            get { return Status == TransitionStatus.RESTRICTION_PVPCUP; }
        }

        public static PvPType IsPenaltyPvPType
        {
            get
            {
                // Status holds one value, so at most one branch matches; for example,
                // RESTRICTION_COLOSSEUM gives COLOSSEUM, and any non-restriction status stays
                // UNKNOWN.
                var type = PvPType.UNKNOWN;
                if (IsClassMatchPenalty) type = PvPType.CLASS_MATCH;
                else if (IsColosseumPenalty) type = PvPType.COLOSSEUM;
                else if (IsCupPenalty) type = PvPType.CUP;
                else if (IsFriendBattlePenalty) type = PvPType.VS_FRIEND;

                return type;
            }
        }

        /// <summary>
        /// ステータスの取得に失敗した
        /// </summary>
        public static bool StatusError
        {
            get { return Status == TransitionStatus.ERROR; }
        }

        public static bool IsRestrictionPvP
        {
            // This is true for every status other than NORMAL, including TO_QUEST and ERROR, not
            // only the RESTRICTION_* ones.
            get { return Status != TransitionStatus.NORMAL; }
        }

        // ステータスポーリングのタスク
        private static Routine mPoolingTask;

        /// <summary>
        /// バトルステータスの更新通知を取り付ける
        ///
        /// アプリケーション起動後、一度も状態の確認を行っていない場合は、状態が更新されないため注意
        /// </summary>
        /// <param name="action"></param>
        public static void RegisterEvent(EventHandler<BattleStatusEventArgs> action)
        {
            // Removing the handler first means registering the same delegate twice still adds it
            // only once.
            UnregisterEvent(action);
            mStatusEvent += action;
        }

        // イベントの削除
        public static void UnregisterEvent(EventHandler<BattleStatusEventArgs> action)
        {
            mStatusEvent -= action;
        }

        /// <summary>
        /// 新しいステータスに更新されるまで、ポーリングする
        /// あるタイミングでのステータスの更新の検知を目的に利用できる
        /// </summary>
        public static void StartPollingUntilNewStatus(Action<TransitionStatus> callback, int interval = 5)
        {
            // When reached from the recursive step, this stops the routine that is running the
            // call, and the new routine built below replaces it in mPoolingTask.
            StopPolling();

            // The steps run in order: refresh the status, then stop on success, then wait for
            // interval, then start over.
            mPoolingTask = Routine.Serial(
                CheckStatus(),
                Routine.Func(() =>
                {
                    // Any status other than ERROR ends the polling and goes to the callback,
                    // whether or not it differs from the previous status.
                    if (!StatusError)
                    {
                        // Stopping here halts the running coroutine, so the wait and the recursive
                        // call never run after success; it comes before the callback, so a polling
                        // task the callback starts is kept.
                        StopPolling();
                        // By the time the callback gets Status, UpdateStatus has already raised
                        // mStatusEvent with the same value.
                        callback(Status);
                    }
                    else
                    {
                        // エラーが起きたら、もう一度同じ間隔で実行する（止まるのをケアしてる
                    }
                }),
                //　インターバル分の待機
                Routine.Wait(interval),
                //　再帰的に呼ぶ
                Routine.Func(() => { StartPollingUntilNewStatus(callback, interval); })
            );

            // 実行
            UnityUtils.StartCoroutine((IEnumerator)mPoolingTask);
        }

        /// <summary>
        /// ステータスを更新し、ステータスが戻るまで監視
        /// ただし、ステータスの変化は監視しない
        /// </summary>
        public static void StartPollingUntilNormal(int interval = 10)
        {
            // The default interval is 10, against 5 for StartPollingUntilNewStatus.
            StopPolling();

            mPoolingTask = Routine.Serial(
                CheckStatus(),
                Routine.Func(() =>
                {
                    // Stopping ends the loop here. Otherwise it waits and calls itself again, and
                    // no callback is made either way.
                    if (StatusNormal)
                    {
                        StopPolling();
                    }
                }),
                //　インターバル分の待機
                Routine.Wait(interval),
                //　再帰的に呼ぶ
                Routine.Func(() => { StartPollingUntilNormal(interval); })
            );

            // 実行
            UnityUtils.StartCoroutine((IEnumerator)mPoolingTask);
        }

        /// <summary>
        /// ポーリングを終了する
        /// </summary>
        public static void StopPolling()
        {
            UnityUtils.StopCoroutine((IEnumerator)mPoolingTask);
            // Clearing the field makes Pooling false.
            mPoolingTask = null;
        }


        // イベントの実行
        private static void DispatchEvent()
        {
            // Subscribers get a null sender and the current Status inside the args.
            var e = new BattleStatusEventArgs(Status);
            mStatusEvent(null, e);
        }

        // ステータスの更新
        private static void UpdateStatus(TransitionStatus newStatus)
        {
            // The event fires on every refresh, even when the new status equals the old one.
            Status = newStatus;
            DispatchEvent();
        }

        // ポーリングの中身。
        private static IEnumerator CheckStatus()
        {
            // The flag lets the coroutine wait for the asynchronous callback. If GetStatus calls
            // back at once, the loop below ends without yielding.
            var loading = true;

            BattleTransition.Instance.GetStatus(UserManager.Instance.Session, (newStatus) =>
            {
                loading = false;
                UpdateStatus(newStatus);
            });

            while (loading)
            {
                yield return null;
            }
        }
    }
}
