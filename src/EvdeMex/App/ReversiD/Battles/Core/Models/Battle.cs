using System;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using Newtonsoft.Json;
using Zenject;

namespace EvdeMex.App.ReversiD.Battles.Core.Models
{
    /// <summary>
    /// バトル
    /// One battle of a quest (or a PvP match): its number from the server, the wave being fought
    /// (1 to the stage's waves), how many times it was tried, and its result once decided, with
    /// the HP of both sides and the turn it ended on.
    /// </summary>
    public class Battle
    {
        /// <summary>
        /// Each flip after the first multiplies the attack by this.
        /// </summary>
        public static readonly float FLIP_BONUS = 1.1f;

        /// <summary>
        /// A piece put on a character buff cell (every tribe) gets this attack bonus.
        /// </summary>
        public static readonly float CHARA_BUFF_CELL_BONUS = 1.5f;

        /// <summary>
        /// A piece put on a cell of its own tribe gets this attack bonus.
        /// </summary>
        public static readonly float TRIBE_CELL_BONUS = 1.3f;

        [Inject]
        public Battle()
        {
            WaveID = 1;
            TryCount = 1;
            Result = BattleResult.NONE;
            try
            {
                var user = UserManager.Instance == null ? null : UserManager.Instance.User;
                BattleNO = user == null ? null : user.BattleNo;
            }
            catch (Exception)
            {
                BattleNO = null;
            }
        }

        [JsonConstructor]
        public Battle(string battleNO, int waveID, int tryCount, BattleResult result, int battleEndHP_Player, int battleEndHP_Opponent, int battleEndTurn)
        {
            BattleNO = battleNO;
            WaveID = waveID;
            TryCount = tryCount;
            Result = result;
            BattleEndHP_Player = battleEndHP_Player;
            BattleEndHP_Opponent = battleEndHP_Opponent;
            BattleEndTurn = battleEndTurn;
        }

        [JsonProperty] public string BattleNO { get; private set; }
        [JsonProperty] public int WaveID { get; private set; }
        [JsonProperty] public int TryCount { get; private set; }
        [JsonProperty] public BattleResult Result { get; private set; }
        [JsonProperty] public int BattleEndHP_Player { get; private set; }
        [JsonProperty] public int BattleEndHP_Opponent { get; private set; }
        [JsonProperty] public int BattleEndTurn { get; private set; }

        [JsonIgnore] public bool HasResult { get { return Result != BattleResult.NONE && Result != BattleResult.UNKNOWN; } }
        [JsonIgnore] public bool IsWin { get { return Result == BattleResult.WIN; } }
        [JsonIgnore] public bool IsClear { get { return Result == BattleResult.CLEAR; } }
        [JsonIgnore] public bool IsWinOrClear { get { return IsWin || IsClear; } }
        [JsonIgnore] public bool IsLose { get { return Result == BattleResult.LOSE || Result == BattleResult.GIVEUP; } }

        /// <summary>
        /// A wave after the first keeps the HP the player ended the last one with, unless the
        /// stage says otherwise; this is that case. A retry of it starts whole, as a resumed retry does.
        /// </summary>
        [JsonIgnore]
        public bool ReqRecoverHP
        {
            get { return WaveID > 1 && TryCount == 1; }
        }

        public void Start(string battleNo, bool isRecovering = false)
        {
            BattleNO = battleNo;
            if (!isRecovering)
            {
                WaveID = 1;
                TryCount = 1;
                Result = BattleResult.NONE;
            }
        }

        public void SetResult(BattleResult result)
        {
            Result = result;
        }

        /// <summary>
        /// Records the end of the battle: its result, the HP of both sides and the turn.
        /// </summary>
        public void SetResult(BattleResult result, int playerHP, int opponentHP, int turn)
        {
            Result = result;
            BattleEndHP_Player = playerHP;
            BattleEndHP_Opponent = opponentHP;
            BattleEndTurn = turn;
        }

        public void SetGiveUp(int playerHP, int opponentHP, int turn)
        {
            SetResult(BattleResult.GIVEUP, playerHP, opponentHP, turn);
        }

        public void RevertGiveUp()
        {
            if (Result == BattleResult.GIVEUP)
            {
                Result = BattleResult.NONE;
            }
        }

        /// <summary>
        /// On to the next wave.
        /// </summary>
        public void NextBattle()
        {
            WaveID++;
            TryCount = 1;
            Result = BattleResult.NONE;
        }

        /// <summary>
        /// The same wave again.
        /// </summary>
        public void Retry()
        {
            TryCount++;
            Result = BattleResult.NONE;
        }

        /// <summary>
        /// The extra wave that follows the last one, when the stage has one (the environment
        /// switches to it separately).
        /// </summary>
        public void StartExtraBattle()
        {
            NextBattle();
        }

        public override string ToString()
        {
            return string.Format("[Battle: BattleNO={0}, WaveID={1}, TryCount={2}, Result={3}]", BattleNO, WaveID, TryCount, Result);
        }
    }
}
