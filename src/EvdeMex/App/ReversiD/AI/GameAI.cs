/*
 * Chooses the computer player's move and delivers it to a callback as an IPlaceCommand. PutPiece
 * first decides where the move comes from. In first-play mode, and in how-to-battle mode before
 * turn 6, a scripted move from BattleScenario is tried, and the search is used if that throws. In
 * all other cases the search runs. The search works on a clone of the GameMaster on a thread-pool
 * thread and fills a PlaceRsvCommand, while a Unity coroutine polls each frame until the worker
 * reports completion and then invokes the callback with that command.
 */
using System.Collections;
using System.Threading;

using UnityEngine;

using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;

namespace EvdeMex.App.ReversiD.AI
{
    /// <summary>
    /// ゲームAI(COM)を実装するクラスです。
    /// </summary>
    public static class GameAI
    {
        /// <summary>
        /// 配置可能な最善な場所を探し、バトルに配置命令を送信します。
        /// </summary>
        /// <param name="callback">配置命令を受け取るコールバック</param>
        public static void PutPiece(GameMaster gameMaster, System.Action<IPlaceCommand> callback)
        {
            if (ApplicationSettings.IsGameModeFirstPlay || ApplicationSettings.IsGameModeHowToBattle)
            {
                // This branch is only reached in first-play or how-to-battle mode, and the turn
                // gate matters only for how-to-battle. For example, TurnCount 5 tries the
                // scenario, while TurnCount 6 goes straight to the search.
                if (ApplicationSettings.IsGameModeFirstPlay || gameMaster.TurnCount < 6)
                {
                    try
                    {
                        PutPieceByScenario(gameMaster, callback);

                        // The return stops PutPiece from also starting the search, including when
                        // the callback was null and nothing was sent.
                        return;
                    }
                    catch (System.Exception e)
                    {
                        // Any exception from the scenario lookup, or from the callback itself
                        // (which is invoked inside the try), sends this turn to the search
                        // instead.
                        PutPieceByAI(gameMaster, callback);
                    }
                }
                else
                {
                    PutPieceByAI(gameMaster, callback);
                }
            }
            else
            {
                PutPieceByAI(gameMaster, callback);
            }
        }

        private static void PutPieceByAI(GameMaster gameMaster, System.Action<IPlaceCommand> callback)
        {
            var region = gameMaster.CurrentRegion;
            var cmd = new PlaceRsvCommand();
            // The worker receives a clone of the game rather than the live GameMaster, together
            // with the empty command it must fill and the environment's HasCustomOrder flag.
            var worker = new LegacyAIWorker(gameMaster.Clone(), region, cmd, EvdeMex.App.ReversiD.Battles.Environment.BattleEnvironment.Instance.HasCustomOrder);

            // DoWork runs off the main thread. Its only completion signal to this class is
            // worker.IsComp, which WaitWorker polls.
            ThreadPool.QueueUserWorkItem((obj) => { worker.DoWork(); });
            // 終了待ち
            UnityUtils.StartCoroutine(WaitWorker(worker, null, cmd, callback));
        }


        private static void PutPieceByScenario(GameMaster gameMaster, System.Action<IPlaceCommand> callback)
        {
            // With no callback there is nobody to receive a move, so the scenario is not even
            // fetched.
            if (callback == null)
            {
                return;
            }

            var scenarioCmd = BattleScenario.GetScenario(gameMaster);

            callback.Invoke(scenarioCmd);
        }

        /// <summary>
        /// 非同期処理の終了を待ち、コールバックを呼び出す
        /// </summary>
        static private IEnumerator WaitWorker(LegacyAIWorker worker, Thread workerThread, IPlaceCommand cmd, System.Action<IPlaceCommand> callback)
        {
            // 終了待ち
            while (!worker.IsComp)
            {
                // Yields one frame per check, so the callback is invoked from the coroutine on
                // Unity's side, never from the worker thread.
                yield return null;
            }

            // 終了後、描画
            callback.Invoke(cmd);
        }
    }
}
