/*
 * Plays a battle to its end on a GameMaster with AI moves and no player input. Simulate sets
 * WORKING and starts the loop. ProcessTurn either passes, or draws and asks GameAI for a move that
 * comes back through PutPiece. Next then either finishes or calls ProcessTurn again. Status ends
 * as FINISH with Result set, or as ERROR if placing a piece throws.
 */
using EvdeMex.App.ReversiD.AI;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Utils;
using System;

namespace EvdeMex.App.ReversiD.Battles.Models
{
    /// <summary>
    /// バトルをシミュレーション
    /// </summary>
    public class BattleSimulator
    {
        readonly GameMaster gm;

        public BattleSimulator(GameMaster gameMaster)
        {
            gm = gameMaster;
            Status = SimulatorState.READY;
        }

        public SimulatorState Status { get; private set; }

        Region currentRegion;

        public BattleResult Result { get; private set; }

        /// <summary>シミュレーション開始！</summary>
        public void Simulate()
        {
            Status = SimulatorState.WORKING;
            ProcessTurn();
        }

        /// <summary>ターンをすすめる</summary>
        private void ProcessTurn()
        {
            // Refreshed each turn because Draw and PutPiece act on the region whose turn it
            // currently is.
            currentRegion = gm.CurrentRegion;

            if (!hasPuttableCell)
            {
                //置き場がないならPass
                this.Pass();
            }
            else
            {
                //置き場があるならDrawして置く
                this.Draw();

                // GameAI chooses the move and hands it to PutPiece, which continues the loop.
                GameAI.PutPiece(gm, PutPiece);
            }
        }

        /// <summary>Pass</summary>
        void Pass()
        {
            gm.Pass(TraverseContext.AI_SIMULATION);
            Next();
        }

        /// <summary>ドロー</summary>
        private void Draw()
        {
            Routine2.Log(string.Format("[Simulation] Draw {0}", currentRegion));
            gm.Draw(currentRegion, TraverseContext.AI_SIMULATION);
        }

        private void PutPiece(IPlaceCommand placeCommand)
        {
            // Uses the player's deck only when the current region is the player's region; any
            // other region uses the opponent's deck.
            IDeck deck = currentRegion == gm.PlayersRegion ? gm.PlayersDeck : gm.OpponentsDeck;
            var card = deck.BackStage.GetCardByUqId(placeCommand.UqId);

            try
            {
                gm.PutPiece(currentRegion, card, placeCommand.Col, placeCommand.Row, TraverseContext.AI_SIMULATION);
                // Next sits inside the try, so an exception from any later turn reached through
                // this chain also ends up in the catch.
                Next();
            }
            catch (Exception)
            {
                // Stops the loop: nothing calls ProcessTurn again, and Result keeps its default
                // value.
                Status = SimulatorState.ERROR;
            }
        }

        private void Next()
        {
            // Saved before UpdateBattleResult may overwrite it. Both branches restore it, so the
            // simulation leaves gm.Battle.Result as it found it.
            var state = gm.Battle.Result;
            if (gm.UpdateBattleResult(BattleEnvironment.Instance.IsLastWave(gm.Battle.WaveID)))
            {
                BattleResult result = gm.Battle.Result;
                
                Status = SimulatorState.FINISH;
                // A CLEAR outcome is reported as WIN; every other result is passed through
                // unchanged.
                Result = result == BattleResult.CLEAR ? BattleResult.WIN : result;
                gm.Battle.SetResult(state);
            }
            else
            {
                gm.Battle.SetResult(state);
                ProcessTurn();
            }
        }

        /// <summary>置き場所があるかどうか</summary>
        bool hasPuttableCell
        {
            // Checks for a free cell only for the side whose turn it is.
            get { return gm.IsPlayersTurn ? gm.HasPlayerPuttableCell : gm.HasOpponentPuttableCell; }
        }
    }

    /// <summary>シミュレーターの状態</summary>
    public enum SimulatorState
    {
        /// <summary>待機している</summary>
        READY,
        /// <summary>シミュレーターが稼働中</summary>
        WORKING,
        /// <summary>シミュレーションは完了した</summary>
        FINISH,
        /// <summary>エラーが発生した</summary>
        ERROR
    }
}
