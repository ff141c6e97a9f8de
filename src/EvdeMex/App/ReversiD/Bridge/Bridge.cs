/*
 * Works out where the app should go next from the user's stored PvP battle number: normal flow,
 * quest recovery, a PvP result display or a restriction status. GetStatus starts a chain of
 * asynchronous server calls: a penalty check, then a battle-status check, then possibly a local AI
 * simulation and result registration. Failed calls are retried by coroutines that wait
 * PollingInterval seconds. The steps share state through Temp, BattleNo, Snapshoot and Status, and
 * every outcome goes through one stored callback. PenaltyEndChecker watches the API clock and
 * calls penalty expiation once the penalty end time is reached.
 */
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.PvPs;
using System;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Helpers;
using System.Collections.Generic;
using System.Collections;

namespace EvdeMex.App.ReversiD.Bridge {

    /// <summary>
    /// The callback given to GetStatus can be invoked more than once. An unsettled battle reports a
    /// restriction status and then keeps polling, and later results call the same callback again.
    /// </summary>
    public class BattleTransition {

        /// <summary>
        /// Added to the server-reported battle start time to give BattleEndTimeEstimate, in the
        /// same units as that start time.
        /// </summary>
        private const int NO_GAME_TIME = 900000;
        static public BattleTransition Instance { get; private set; }
        /// <summary>
        /// Number of seconds waited before each retry, measured by CheckAgainAfter against
        /// Time.time.
        /// </summary>
        private readonly int PollingInterval = 15;

        /// <summary>
        /// Instance is created once, here. The public constructor still allows separate instances,
        /// each with its own state.
        /// </summary>
        static BattleTransition() {
            Instance = new BattleTransition();
        }
        public BattleTransition() {
        }

        /// <summary>
        /// Scratch data for one check: PvP type, times, opponent and penalty flags, and the
        /// campaign task. It is null until a check first reaches the server calls.
        /// </summary>
        private TransitionTemporary Temp;
        private ImmutableSessionModel Session;
        private Action<TransitionStatus> Callback;
        /// <summary>
        /// UNKNOWN means idle. Any other value makes GetStatus only echo this value until
        /// ResetStatus is called.
        /// </summary>
        private TransitionStatus Status;

        /// <summary>
        /// The battle number being resolved. CheckPenalty may replace it with the number the server
        /// reports.
        /// </summary>
        private string BattleNo;
        /// <summary>
        /// Battle snapshot, either recovered from local storage or built for a no-game result.
        /// Regist reuses it when it is already set.
        /// </summary>
        private BattleSnapShoot Snapshoot;

        public void GetStatus(ImmutableSessionModel session, Action<TransitionStatus> callback) {
            if (session == null) throw new Exception("session's required.");
            if (callback == null) throw new Exception("callback's required.");

            //実行中は現在のステータスを返すだけ
            if (Status != TransitionStatus.UNKNOWN) {
                if(callback != null) callback(Status);
                return;
            }

            //ゲーム番号取得、ステータスをチェック中に更新
            BattleNo = UserManager.Instance.User.PvPBattleNo;
            // Status is set before any asynchronous work, so a call made while the checks run
            // takes the early return above.
            Status = TransitionStatus.PROCCESING;
            Session = session;

            //callbackでステータスを振分ける
            Callback = (TransitionStatus status) => {
                if (callback != null) callback(status);
            };

            //バトル番号があるかどうか
            if (string.IsNullOrEmpty(BattleNo)) {
                CallNormalBack();
                return;
            }

            //無試合済みかどうか
            if (NoGameDisplayRecord.IsMatchLastNoGameNo(BattleNo)) {
                CallNormalBack();
                return;
            }

            //タスクに使う一時変数
            Temp = new TransitionTemporary();

            //バトル結果確認開始
            CheckPenalty();
        }

        /// <summary>
        /// Returns 0 while Temp is null; otherwise the start time plus NO_GAME_TIME. For example, a
        /// start time of 1,000,000 gives 1,900,000.
        /// </summary>
        public double BattleEndTimeEstimate {
            get {
                if(Temp == null) return 0;
                return Temp._battleStartTime + NO_GAME_TIME;
            }
        }

        /// <summary>
        /// Returns the campaign coroutine handed over by result registration, or an empty routine
        /// when none was received.
        /// </summary>
        public IEnumerator PvPCampaingTask {
            get {
                if (Temp == null) return Routine2.Empty();
                return this.Temp._pvpCampaingTask ?? Routine2.Empty();
            }
        }

        /// <summary>
        /// Must be called before GetStatus can start a new check.
        /// </summary>
        public void ResetStatus() {
            Status = TransitionStatus.UNKNOWN;
        }

        /// <summary>
        /// Reports NORMAL unless a quest recovery is pending; in that case TO_QUEST is reported
        /// instead.
        /// </summary>
        private void CallNormalBack() {
            Status = TransitionStatus.NORMAL;
            if (BattleRecovery.IsRequiredRecoveryQuest) {
                CallQuestBack();
                return;
            }
            Callback(Status);
        }
        private void CallQuestBack() {
            Status = TransitionStatus.TO_QUEST;
            Callback(Status);
        }
        /// <summary>
        /// Stores the snapshot on BattleMain first, and sets TO_PVP only after the opponent lookup
        /// has finished.
        /// </summary>
        private void CallPvPBack(BattleSnapShoot snapshoot, bool isOpponentFriend) {
            BattleMain.PvPSnapShoot = snapshoot;
            CheckOpponentInfo(snapshoot, isOpponentFriend, () => {
                Status = TransitionStatus.TO_PVP;
                Callback(Status);
            });
        }
        /// <summary>
        /// Reached whenever the server says the game was voided: from the battle check, from
        /// registration errors and from penalty expiation. Temp must already exist here, because
        /// its PvP type is read.
        /// </summary>
        private void CallPvPBack_NoGame() {
            PvP.Instance.SetPvPType(Temp._pvpType);

            //0-0で勝負がついている
            Snapshoot = new BattleSnapShoot(GameMode.PVP);

            Snapshoot.GameMaster.Battle.Start(BattleNo); //このあとはResultに行くだけなので、途中で見失ってもリカバリー可とする
            Snapshoot.GameMaster.Battle.SetResult(BattleResult.NOGAME);

            CallPvPBack(Snapshoot, true); //0-0で決着。フレンドバトルへ進入
        }
        /// <summary>
        /// Starts the watcher that calls ExpinatePenalty once the API clock reaches
        /// _penaltyEndTime. It reports a restriction status straight away, without waiting for that
        /// watcher.
        /// </summary>
        private void CallPenaltyBack() {
            //天下布武の禁止期限確認を走らせる
            PenaltyEndChecker.Start(Temp._penaltyEndTime, ExpinatePenalty);
            CallUnsettledBack();
        }
        /// <summary>
        /// Maps the server PvP type to a restriction status. An empty type gives the friend-battle
        /// restriction, each of the three listed codes gives its own status, and any other code
        /// gives RESTRICTION_PVP.
        /// </summary>
        private void CallUnsettledBack() {
            if (string.IsNullOrEmpty(Temp._pvpType)) {
                Status = TransitionStatus.RESTRICTION_FRIENDS; //フレンドバトル
            }else{
                Status = Temp._pvpType == "CS" ? TransitionStatus.RESTRICTION_CHAMPIONSHIP :
                         Temp._pvpType == "CM" ? TransitionStatus.RESTRICTION_MIGHTY :
                         Temp._pvpType == "CP" ? TransitionStatus.RESTRICTION_PIKACHU :
                                                 TransitionStatus.RESTRICTION_PVP;
            }
            Callback(Status);
        }

        /// <summary>
        /// First server step. On success, a battle number different from ours or a penalty flag
        /// leads to the penalty path; otherwise the battle status is checked next. On error, an
        /// already-voided game still goes to the status check, no penalty means normal flow, and
        /// any other error is retried after PollingInterval seconds.
        /// </summary>
        private void CheckPenalty() {
            var penaltyCheck = new PvPBattlePenaltyCheckAPI(Session);
            penaltyCheck.RegisterCallback((sender, json) => {
                //取得データをチェック
                var battleno = json["pvp_battle_no"].Value;
                var status = json["status"].Value;
                this.Temp._pvpType = (string)json["pvp_type"];
                this.Temp._penaltyEndTime = json["to_time"].AsDouble;
                this.Temp._penaltyTime = json["penalty_time"].AsDouble * 1000;
                this.Temp._penalty = !string.IsNullOrEmpty(status) && status == "penalty";
                var opponenrId = json["opponent_user_id"];
                // The opponent id arrives as a string and is parsed to ulong; a non-numeric value
                // makes ulong.Parse throw inside this callback.
                if (opponenrId != null) this.Temp._opponentId = ulong.Parse((string)opponenrId);

                // A server battle number that differs from the stored one is adopted and handled
                // like a penalty.
                if (this.BattleNo != battleno) {
                    this.BattleNo = battleno;
                    CallPenaltyBack();

                } else if (this.Temp._penalty) {
                    CallPenaltyBack();

                } else {
                    CheckPvPStatus();

                }
            }, (sender, error) => {
                if (error.Status == APIStatus.ERRORS_PVPBATTLE_ALREADYNOGAME) {
                    CheckPvPStatus();

                } else if (error.Status == APIStatus.ERRORS_PVPBATTLE_NOPENALTY) {
                    CallNormalBack();

                } else {
                    UnityUtils.StartCoroutine(CheckAgainAfter(this.PollingInterval, this.CheckPenalty));
                }
            });
            penaltyCheck.Send();
        }
        /// <summary>
        /// Second server step, keyed by BattleNo. The opponent is whichever of owner and opponent
        /// is not the current user. Any API error is retried after PollingInterval seconds.
        /// </summary>
        private void CheckPvPStatus() {
            var pvpBattleCheck = new PvPBattleCheckAPI(Session);
            pvpBattleCheck.RegisterCallback((sender, result) => {
                this.Temp._pvpType = result.PvPType;
                this.Temp._battleStartTime = result.StartTime;
                this.Temp._opponentId = result.OpponentUserId == UserManager.Instance.User.UserId ? result.OwnerUserId : result.OpponentUserId;
                this.Temp._isOpponentNPC = result.IsNPC;

                // Results starting with noplayer are settled by a local AI simulation, with or
                // without a penalty, or by the no-game path. Finished results register an outcome,
                // and unrecognised strings fall back to normal flow.
                switch (result.Result) {
                    case "noplayer_penalty":
                        ProcessAIBattle(true);
                        break;
                    case "noplayer_nopenalty":
                        ProcessAIBattle(false);
                        break;
                    case "unsettled": //未決
                        UnsettledTask();
                        break;
                    case "noplayer_nogame":
                        CallPvPBack_NoGame();
                        break;
                    case "owner_win":   //終了 : 自分のポイントを判定、購読結果の勝敗で呼ぶ
                    case "opponent_win":
                    case "draw":
                        // A draw is registered as WIN or LOSE according to IsWin, since only those
                        // two values are passed here.
                        UnityUtils.StartCoroutine(Regist(result.IsWin ? BattleResult.WIN : BattleResult.LOSE, false));
                        break;
                    default:
                        CallNormalBack();
                        break;
                }
            }, (sender, error) => {
                UnityUtils.StartCoroutine(CheckAgainAfter(this.PollingInterval, this.CheckPvPStatus));
            });
            pvpBattleCheck.Send(this.BattleNo);
        }
        /// <summary>
        /// Simulates the rest of an AI battle locally and then registers the outcome. A simulator
        /// exception and an UNKNOWN result both go to aiFailUnsettled. That handler sets the
        /// penalty end time to the battle start plus 600000 and falls back to the unsettled path.
        /// </summary>
        private void ProcessAIBattle(bool hasPenalty) {
            //AIバトル決着 : ローカルシミュレート
            Action<Exception> aiFailUnsettled = (err) => {
                this.Temp._penaltyEndTime = this.Temp._battleStartTime + 600000; //再度同期
                UnsettledTask();
            };
            var battleSimulate = Routine2.FromEnumerator(Simulate((result) => {
                if (result == BattleResult.UNKNOWN) {
                    aiFailUnsettled(new Exception("AI決着に失敗"));
                    return;
                }
                UnityUtils.StartCoroutine(Regist(result, hasPenalty));
            }));
            battleSimulate.ErrorHandler = aiFailUnsettled;
            UnityUtils.StartCoroutine(battleSimulate);
        }
        /// <summary>
        /// The retry is scheduled before the caller hears the restriction status, so polling is
        /// already running when the callback fires.
        /// </summary>
        private void UnsettledTask() {
            //未決： 再チェック
            UnityUtils.StartCoroutine(CheckAgainAfter(this.PollingInterval, this.CheckPvPStatus));

            //戻り通知
            CallUnsettledBack();
        }
        /// <summary>
        /// Reports UNKNOWN in three cases: no snapshot is recovered, the snapshot lacks a game
        /// master or battle, or its battle number fails PvP validation, which also deletes the
        /// stored snapshot. Otherwise it clears the stored result, sets the player regions and
        /// yields each frame while the simulator works.
        /// </summary>
        private IEnumerator Simulate(Action<BattleResult> callback) {
            this.Snapshoot = BattleRecovery.RecoveryPvP(false);

            if(this.Snapshoot == null) {
                callback(BattleResult.UNKNOWN);
                yield break;
            }

            if (this.Snapshoot.GameMaster == null || this.Snapshoot.GameMaster.Battle == null) {
                callback(BattleResult.UNKNOWN);
                yield break;
            }

            if (!this.Snapshoot.GameMaster.Battle.BattleNO.ValidatePvP()) {
                BattleSnapShoot.DeletePvPSnapShoot();
                Snapshoot = null;
                callback(BattleResult.UNKNOWN);
                yield break;
            }

            this.Snapshoot.GameMaster.Battle.SetResult(BattleResult.UNKNOWN);
            this.Snapshoot.GameMaster.SetPlayerRegion();

            var simulator = new BattleSimulator(this.Snapshoot.GameMaster);
            simulator.Simulate();
            while (simulator.Status == SimulatorState.WORKING) yield return null;
            if(simulator.Status == SimulatorState.ERROR) {
                callback(BattleResult.UNKNOWN);
                yield break;
            }
            callback(simulator.Result);
        }

        /// <summary>
        /// Returns a routine instead of doing the work directly. NOGAME and a missing snapshot
        /// become one-step routines; otherwise the registration call is wrapped.
        /// </summary>
        private IEnumerator Regist(BattleResult result, bool hasPenalty) {
            if(result == BattleResult.NOGAME) {
                return Routine2.Func(CallPvPBack_NoGame);
            }
            // Falls back to a normal start if no snapshot is held and recovery returns null.
            this.Snapshoot = this.Snapshoot ?? BattleRecovery.RecoveryPvP(false);
            if (this.Snapshoot == null) {
                return Routine2.Func(CallNormalBack);
            }

            //Pvpがシリアライズに失敗しているとき, resultが復元できない
            if (this.Snapshoot.PvP == null) {
                // The PvP singleton, set to the server type, is attached so that
                // OpponentConnectionResult and IsOpponentNPC can be read below.
                var pvp = PvP.Instance;
                pvp.SetPvPType(this.Temp._pvpType);
                this.Snapshoot.PvP = pvp;
            }
            var isNPCOpponent = this.Snapshoot.PvP == null ? this.Temp != null && this.Temp._isOpponentNPC : this.Snapshoot.PvP.IsOpponentNPC;

            // The penalty flag sent is true only when the opponent is an NPC and the caller asked
            // for a penalty. For example, noplayer_penalty against a human opponent sends false.
            Routine2 registTask = Routine2.FromEnumerator(MainBattleBridge.CallPvPRegistAPI(
                this.BattleNo,
                result,
                true,
                this.Snapshoot.GameMaster.PlayersDeck,
                this.Snapshoot.GameMaster.OpponentsDeck,
                null,
                new BattleKPIDTO(this.Snapshoot.GameMaster.BattleKPI),
                isNPCOpponent && hasPenalty,
                this.Snapshoot.PvP.OpponentConnectionResult,
                (errMessage) => {
                    // A voided game goes to the no-game path. A conflicting result re-registers
                    // with the flipped outcome: LOSE becomes WIN and anything else becomes LOSE.
                    // Any other message shows a dialog, and closing it returns to normal flow.
                    switch (errMessage) {
                        case "errors.pvpbattle.alreadynogame":
                            this.CallPvPBack_NoGame();
                            break;
                        case "errors.regist.conflictresult":
                            UnityUtils.StartCoroutine(Regist(result == BattleResult.LOSE ? BattleResult.WIN : BattleResult.LOSE, hasPenalty));
                            break;
                        default:
                            ApplicationUtils.HideIndicator();
                            string message = String.Format("バトルの結果登録に失敗しました。\n\n{0}", errMessage);
                            Action<IAlert,int> callback = (a,b) => {
                                this.CallNormalBack();
                            };
                            MainBattleBridge.CreateCommonDialog(message, callback, "關閉", CameraHelper.AlertLayer, null);
                            break;
                    }
                },
                (campaing, penalty, res, isfriend, rewardRegistry) => {
                    // A null penalty means the result was accepted, so rewards are registered and
                    // the result display is prepared. Otherwise the penalty end time from the
                    // response drives the penalty path.
                    if (penalty == null) {
                        MainBattleBridge.ConvertAndRegisterRewardModel(rewardRegistry);
                        PrepareRegisterdBattleResultDisplay(this.Snapshoot, res, campaing, isfriend);
                    } else {
                        this.Temp._penalty = true;
                        this.Temp._penaltyEndTime = penalty._endTime;
                        CallPenaltyBack();
                    }
                },
                null)
            );

            // An unexpected exception during registration hides the indicator and shows a dialog
            // with the exception message.
            registTask.ErrorHandler = (ex) => {
                ApplicationUtils.HideIndicator();
                string message = String.Format("予期しないエラーのためバトルの結果登録に失敗しました。\n\n{0}", ex.Message);
                Action<IAlert,int> callback = (a,b) => {
                    this.CallNormalBack();
                };
                MainBattleBridge.CreateCommonDialog(message, callback, "關閉", CameraHelper.AlertLayer, null);
                CallNormalBack();
            };
            return Routine2.Lazy(() => registTask); //毎回ErrorHandlerをリセットしたいのでLazyで再度Resultを返却
        }

        /// <summary>
        /// Asks the server to clear the penalty once PenaltyEndChecker fires. On success, "win"
        /// maps to WIN and any other outcome to LOSE. Rewards are then registered, and the result
        /// display is prepared from a freshly recovered snapshot. A not-yet-absolved error or an
        /// unexpected error is retried, no penalty returns to the battle check, and an
        /// already-voided game takes the no-game path.
        /// </summary>
        private void ExpinatePenalty() {
            var api = new PvPBattlePenaltyExpiateAPI(Session);
            api.RegisterCallback((sender2, result, resultModel) => {
                //試合情報 : まだCheckPvPStatus()のタイミングだとスナップショットに情報がないので, 引っ張っておく
                var snapshoot = BattleRecovery.RecoveryPvP(false);
                MainBattleBridge.RegisterPvPRewards(resultModel, result == "win" ? BattleResult.WIN : BattleResult.LOSE, (campaing, penalty, res, isfriend, rewardRegistry) => {
                    MainBattleBridge.ConvertAndRegisterRewardModel(rewardRegistry);
                    PrepareRegisterdBattleResultDisplay(snapshoot, res, campaing, isfriend);
                }, null);
            }, (sender3, error) => {
                if (error.Status == APIStatus.ERRORS_PVPBATTLE_NOTYETABSOLVE) {
                    UnityUtils.StartCoroutine(CheckAgainAfter(this.PollingInterval, ExpinatePenalty));

                } else if (error.Status == APIStatus.ERRORS_PVPBATTLE_NOPENALTY) {
                    CheckPvPStatus();

                } else if (error.Status == APIStatus.ERRORS_PVPBATTLE_ALREADYNOGAME) {
                    CallPvPBack_NoGame();

                } else {
                    UnityUtils.StartCoroutine(CheckAgainAfter(this.PollingInterval, ExpinatePenalty));

                }
            });
            api.Send();
        }
        /// <summary>
        /// Writes the confirmed result into the snapshot and keeps the campaign coroutine for
        /// PvPCampaingTask before heading to TO_PVP. The snapshot must have a game master with a
        /// battle.
        /// </summary>
        private void PrepareRegisterdBattleResultDisplay(BattleSnapShoot snapshoot, BattleResult res, IEnumerator campaing, bool isfriend) {
            snapshoot.GameMaster.Battle.SetResult(res);
            Temp._pvpCampaingTask = campaing;
            CallPvPBack(snapshoot, isfriend);
        }
        /// <summary>
        /// Waits by reading Time.time each frame before yielding, so next runs one frame after the
        /// time is first read above end. For example, sec 15 started at 10.0 reads 25.1, yields
        /// once, then invokes.
        /// </summary>
        private IEnumerator CheckAgainAfter(int sec, Action next) {
            float now = UnityEngine.Time.time;
            float end = now + sec;
            while (now <= end) {
                now = UnityEngine.Time.time;
                yield return null;
            }
            next.Invoke();
        }
        /// <summary>
        /// Skips the opponent lookup when no opponent id is known (0) or there is no snapshot.
        /// Otherwise it fetches the opponent and initialises the snapshot's battle environment, or
        /// the shared one, with them as helper. next runs only after that fetch routine ends.
        /// </summary>
        private void CheckOpponentInfo(BattleSnapShoot snapshoot, bool isOpponentFriend, Action next) {
            if (this.Temp._opponentId == 0) {
                next();
                return;
            }
            if(snapshoot == null) {
                next();
                return;
            }
            IBattleEnv battleEnv = snapshoot.BattleEnv ?? BattleEnvironment.Instance;
            UnityUtils.StartCoroutine(
                Routine2.Serial(
                    MainBattleBridge.GetOpponentInfo(this.Temp._opponentId, this.Temp._isOpponentNPC, (opponent) => {
                        battleEnv.Initialize(UserManager.Instance.User.UserId, MainBattleBridge.CreateHelperAsOpponent(opponent));
                        // OR-ing keeps a friend flag the helper already has; isOpponentFriend can
                        // only turn it on.
                        battleEnv.PvEHelper.IsFriend |= isOpponentFriend;
                    }),
                    Routine2.Func(next)
                ));
        }
    }

    /// <summary>
    /// A new Start calls Stop on the running watcher before creating one for the new callback, and
    /// endTime is shared static state.
    /// </summary>
    internal static class PenaltyEndChecker {
        private static Routine2 checking;
        private static double endTime;
        public static void Start(double penaltyEndTime, Action callback) {
            endTime = penaltyEndTime;
            if (checking != null) checking.Stop();

            checking = Routine2.FromEnumerator(Check(callback));
            UnityUtils.StartCoroutine(checking);
        }
        /// <summary>
        /// Compares against APIClock time, not Time.time. If the end time has already passed, the
        /// callback runs on the first step without waiting a frame.
        /// </summary>
        private static IEnumerator Check(Action callback) {
            double now = APIClock.Instance.Now;
            while(now < endTime) {
                now = APIClock.Instance.Now;
                yield return null;
            }

            callback();
        }
    }

}
