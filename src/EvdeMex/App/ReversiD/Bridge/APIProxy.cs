/*
 * Static helpers that each build one server API request from the current user session, attach
 * success and error callbacks, and send it. Most pass the caller's callbacks straight through. A
 * few wrap them: the enemy deck request resends itself three seconds after any error, normal
 * battle start checks its inputs and runs a final callback after either outcome, and PvP result
 * registration resends the opposite result when the server reports a conflict. PvP start draws
 * most of its values from the shared PvP instance, which must be filled before the call.
 * TransitionTemporary is a separate plain holder of PvP-related fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.PvPs;
using SimpleJSON;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Bridge
{
    public static class APIProxy
    {
        /// <summary>
        /// Read on every call, so each request uses whatever session UserManager holds when it is
        /// built.
        /// </summary>
        static ImmutableSessionModel SessionModel
        {
            get
            {
                return UserManager.Instance.Session;
            }
        }

        /// <summary>
        /// Runs the callback after secondLater seconds on a coroutine; a null callback ends the
        /// coroutine at once and nothing runs.
        /// </summary>
        static void RetryCallAPI(int secondLater, Action callback)
        {
            UnityUtils.StartCoroutine(_RetryCallAPI(secondLater, callback));
        }

        static IEnumerator _RetryCallAPI(int secondLater, Action callback)
        {
            if (callback == null)
            {
                yield break;
            }
            yield return new WaitForSeconds(secondLater);
            callback();
        }

        /****************************************************/
        /* 敵種類一覧（バトル用敵情報）/api/v1/battle/enemy */
        /****************************************************/
        internal static void API_EnemyDeckAPI(IBattleEnv battleEnv, Action<AppAPI, JSONNode> success)
        {
            // A new request is built on each attempt.
            EnemyDeckAPI api = new EnemyDeckAPI(SessionModel);
            api.RegisterCallback2(success,
                (api_, error) =>
                {
                    // Any error schedules the same call again after 3 seconds with the same
                    // arguments, with no limit in this code; the caller only ever hears of
                    // success.
                    RetryCallAPI(3, () =>
                    {
                        API_EnemyDeckAPI(battleEnv, success);
                    });
                }
            );
            api.Send(battleEnv);
        }

        /****************************************************/
        /* PvP対戦相手情報API /api/v1/pvp/opponent*/
        /****************************************************/
        internal static void CallPvPOpponentAPI(string opponentID, bool isOpponentNPC, Action<AppAPI, PvPBattleOpponentModel> success, Action<AppAPI, APIError> error)
        {
            PvPBattleOpponentAPI api = new PvPBattleOpponentAPI(SessionModel);
            api.RegisterCallback(success, error);
            api.Send(opponentID, isOpponentNPC);
        }

        /****************************************************/
        /* PvP対戦前情報チェック /api/v1/pvp/check */
        /****************************************************/
        internal static void CallPvPCheckAPI(string waveId, Action<AppAPI, ImmutablePvPBattleCheckModel> success, Action<AppAPI, APIError> error)
        {
            PvPBattleCheckAPI api = new PvPBattleCheckAPI(SessionModel);
            api.RegisterCallback(success, error);
            api.Send(waveId);
        }

        /****************************************************/
        /* PvP対戦リカバリ /api/v1/pvp/recovery */
        /****************************************************/
        internal static void CallPvPRecovery(string owner_user_id, string opponent_user_id, Action<ImmutablePvPBattleStartModel> callback_success, Action<APIError> callback_error)
        {
            // Unlike the other helpers, these callbacks receive only the model or the error, not
            // the AppAPI instance.
            PvPBattleRecoveryAPI api = new PvPBattleRecoveryAPI(SessionModel);
            api.RegisterCallback(callback_success, callback_error);
            api.Send(owner_user_id, opponent_user_id);
        }

        /****************************************************/
        /* フレンド申請 /api/v1/friend/apply*/
        /****************************************************/
        internal static void CallFriendApplyAPI(ulong helperID, Action<AppAPI, FriendModel> success, Action<AppAPI, APIError> error)
        {
            FriendApplyAPI api = new FriendApplyAPI(SessionModel);
            api.RegisterCallback(success, error);
            // The helper's ID is sent as the target user ID of the friend request.
            api.SendUserId(helperID);
        }

        /****************************************************/
        /* 通常バトル開始 /api/v1/battle/start */
        /****************************************************/
        internal static void API_BattleStart(IBattleEnv battleEnv,
            IDeck deck, Action<AppAPI, ImmutableBattleStartModel> success, Action<AppAPI, APIError> error,
            Action finallyCallback)
        {
            // A failed check reports PARAMETER_INVALID with a null AppAPI, runs finallyCallback,
            // and sends nothing.
            if (string.IsNullOrEmpty(battleEnv.StageID))
            {
                error(null, new APIError(APIStatus.PARAMETER_INVALID, "パラメータが不正です.", null));
                finallyCallback();
                return;
            }

            // A deck ID of 0 or the enemy deck's ID cannot start a player battle.
            if (deck.Id == 0 || deck.Id == Battles.Core.Models.BattleDeck.ENEMY_DECK_ID)
            {
                error(null, new APIError(APIStatus.PARAMETER_INVALID, "パラメータが不正です.", null));
                finallyCallback();
                return;
            }

            // Both wrappers run the caller's callback first and finallyCallback after it, so
            // finallyCallback runs exactly once on every path through this method.
            Action<AppAPI, ImmutableBattleStartModel> callbackSuccess = (a, b) =>
            {
                success(a, b);
                finallyCallback();
            };
            Action<AppAPI, APIError> callbackError = (a, b) =>
            {
                error(a, b);
                finallyCallback();
            };

            BattleStartAPI api = new BattleStartAPI(SessionModel);
            api.RegisterCallback(callbackSuccess, callbackError);
            // Besides the deck's totals, the last-modified time of static assets goes with the
            // request.
            api.Send(battleEnv, deck.Id, deck.TotalHP, deck.TotalATK, StaticData.Instance.AssetLastModified);
        }

        /****************************************************/
        /* PvPバトル開始 /api/v1/battle/start */
        /****************************************************/
        internal static AppAPI API_PvPStart(PvPReadyType pvpType, int boardId, int roomId, int opponentId, double matching_time_sec, IDeck deck, string pvpEventBattleId,
                            Action<AppAPI, ImmutablePvPBattleStartModel> success, Action<AppAPI, APIError> error)
        {
            // The request is returned so the caller keeps hold of it after sending.
            PvPBattleStartAPI api = new PvPBattleStartAPI(SessionModel);
            api.RegisterCallback(success, error);
            // Send takes opponentId before roomId, the reverse of this method's parameter order.
            // Opponent deck, totals, NPC data, trial decks, bonuses, season, date and group all
            // come from PvP.Instance.
            api.Send(pvpType, boardId, opponentId, roomId, matching_time_sec, deck.Id,
                PvP.Instance.Opponent_DeckNO,
                deck.TotalHP, deck.TotalATK,
                PvP.Instance.Opponent_TotalHP,
                PvP.Instance.Opponent_TotalATK,
                PvP.Instance.IsOpponentNPC,
                PvP.Instance.NPCDeckToken,
                pvpEventBattleId,
                PvP.Instance.OwnerTrialDeckId,
                PvP.Instance.OpponentTrialDeckId,
                PvP.Instance.AllBonusList,
                PvP.Instance.TargetSeason,
                PvP.Instance.TargetDate,
                StaticData.Instance.AssetLastModified,
                PvP.Instance.PvPGroup
            );
            return api;
        }

        /****************************************************/
        /* 通常バトル中断登録 /api/v1/battle/progress */
        /****************************************************/
        internal static void API_BattleProgress(Battles.Core.Models.Battle battle, int reversalCount, Battles.Core.Models.BattleKPIDTO battleKPIDTO,
                            Action<AppAPI, ImmutableBattleProgressModel> success, Action<AppAPI, APIError> error)
        {
            BattleProgressAPI api = new BattleProgressAPI(SessionModel);
            api.RegisterCallback(success, error);
            // Records an interrupted battle's state: wave, try count, result, both sides' ending
            // HP and turn, KPI data and reversal count.
            api.Send(battle.BattleNO, battle.WaveID, battle.TryCount, battle.Result, battle.BattleEndHP_Player, battle.BattleEndHP_Opponent, battle.BattleEndTurn, battleKPIDTO, reversalCount);
        }

        /****************************************************/
        /* 通常バトル終了登録 /api/v1/battle/regist  */
        /****************************************************/
        internal static void API_BattleRegist(Battles.Core.Models.Battle battle, Battles.Core.Models.BattleKPIDTO battleKPIDTO, Action<AppAPI, ImmutableBattleResultModel> success, Action<AppAPI, APIError> error)
        {
            BattleResultAPI api = new BattleResultAPI(SessionModel);
            api.RegisterCallback(success, error);
            // A GIVEUP result is sent as LOSE; every other result is sent unchanged.
            api.Send(battle.BattleNO, battle.Result == BattleResult.GIVEUP ? BattleResult.LOSE : battle.Result, battleKPIDTO);
        }

        /****************************************************/
        /* PvPバトル終了登録 /api/v1/pvp/regist  */
        /****************************************************/
        public static void API_PvPRegist(string pvpBattleNO, BattleResult result, bool useAuto, int player_hp_remain, int opponent_hp_remain, int reversalCount, bool isNPCPenalty, bool? opponent_disconnect, Battles.Core.Models.BattleKPIDTO battleKPIDTO, Action<AppAPI, ImmutableBattleResultModel> success, Action<AppAPI, APIError> error)
        {
            // Only WIN or LOSE can be registered; anything else reports PARAMETER_INVALID with a
            // null AppAPI and sends nothing.
            if (result != BattleResult.WIN && result != BattleResult.LOSE)
            {
                error(null, new APIError(APIStatus.PARAMETER_INVALID, string.Format("invalid PvP Battle Result!!: {0}", result), null));
                return;
            }
            PvPBattleRegistAPI api = new PvPBattleRegistAPI(SessionModel);
            api.RegisterCallback(
                success,
                (api_, apiError) =>
                {
                    // 勝利敗北が不一致の場合に反対の結果で再送信する
                    if (apiError.Status == APIStatus.ERRORS_REGIST_CONFLICTRESULT)
                    {
                        // Example: WIN sent and conflict returned, so a new request sends LOSE
                        // with the same other values. A repeated conflict flips the result again,
                        // with no count kept.
                        result = result == BattleResult.WIN ? BattleResult.LOSE : BattleResult.WIN;
                        API_PvPRegist(pvpBattleNO, result, useAuto, player_hp_remain, opponent_hp_remain, reversalCount, isNPCPenalty, opponent_disconnect, battleKPIDTO, success, error);
                    }
                    else
                    {
                        // Any other error aborts this request before passing the error to the
                        // caller.
                        api.Abort();
                        error(api_, apiError);
                    }
                }
            );
            api.Send(pvpBattleNO, result, useAuto, player_hp_remain, opponent_hp_remain, reversalCount, isNPCPenalty, opponent_disconnect, battleKPIDTO);
        }

        /*******************************************************/
        /* 初プレイ時点ログ機能 /api/v1/log/first-play 　*/
        /*******************************************************/
        internal static void API_FirstPlayLog(FirstPlayLogId id, Action<AppAPI, JSONNode> success, Action<AppAPI, APIError> error)
        {
            // Logs the given first-play point.
            FirstPlayLogAPI api = new FirstPlayLogAPI(SessionModel);
            api.RegisterCallback(success, error);
            api.Send(id);
        }

        /*******************************************************/
        /* 初プレイ時点ログ機能 チュートリアル用API
         * /api/v1/login/tutorial/progress 　*/
        /*******************************************************/
        internal static void API_TutorialProgress(Action<AppAPI, ImmutableTutorialProgressModel> success, Action<AppAPI, APIError> error)
        {
            TutorialProgressAPI api = new TutorialProgressAPI(SessionModel);
            api.RegisterCallback(success, error);
            // Always sends the INTRODUCE_CAMPAIGN bit with value "1", whatever the caller's state.
            api.Send(TutorialStatusBit.INTRODUCE_CAMPAIGN, "1");
        }
    }

    /// <summary>
    /// Plain holder of public PvP fields (type, start and penalty times, opponent, penalty flag, a
    /// pending task), with no logic of its own.
    /// </summary>
    public class TransitionTemporary
    {
        public string _pvpType;

        public double _battleStartTime;
        public double _penaltyEndTime;
        public double _penaltyTime;

        public ulong _opponentId;
        public bool _isOpponentNPC;

        public bool _penalty;

        public IEnumerator _pvpCampaingTask;
    }
}
