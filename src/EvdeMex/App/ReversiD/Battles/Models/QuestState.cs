using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Models
{
    /// <summary>
    /// クエスト開始
    /// A wave of a quest starts: the game master takes both decks of the wave and the board, the
    /// battle is recorded from here, and the board and its views are built.
    /// </summary>
    public class QuestState : BattleState
    {
        /// <summary>
        /// The opponent's HP to start with when the wave is tried again (0: full); a retry resumed from its
        /// snapshot takes it from there.
        /// </summary>
        public static int OpponentHP { get; set; }

        public QuestState(BattleMain main, BattleSnapShoot snapshoot = null) : base(main, snapshoot)
        {
        }

        public override void Start()
        {
            UnityUtils.StartCoroutine(QuestTask());
        }

        private IEnumerator QuestTask()
        {
            if (!IsRecovering || _main.GameMaster == null)
            {
                _main.GameStart();
            }
            _gameMaster = _main.GameMaster;
            QuestEntry.ApplyBattleNo(_gameMaster.Battle);

            // A retry resumed after a restart: the HP the opponent had when the wave was lost is in its snapshot.
            if (IsRecovering && _snapshoot.IsRetryWithComsumedStartDust)
            {
                OpponentHP = _snapshoot.GameMaster.OpponentsDeck.CurrentHP;
            }
            if (OpponentHP > 0)
            {
                _gameMaster.OpponentsDeck.CurrentHP = OpponentHP;
                OpponentHP = 0;
            }

            var env = BattleEnvironment.Instance;
            // Each wave (and try) records its own game, of the decks GameStart just gave it; a recovered one keeps its record.
            if (_gameMaster.BattleRecords != null && (!IsRecovering || _gameMaster.BattleRecords.Start == null))
            {
                _gameMaster.BattleRecords.InitializePvE(_gameMaster, new BattleRecordInfo
                {
                    IsHost = true,
                    IsOpponentNPC = true,
                    OpponentID = string.Empty,
                    PlayerID = env.UserId.ToString(),
                    WorldID = env.WorldID,
                    AreaID = env.AreaID.ToString(),
                    StageID = env.StageID,
                    BattleID = _gameMaster.Battle.WaveID.ToString(),
                }, env.GetEnvByWaveId(_gameMaster.Battle.WaveID).BoardId, env.HelperCard);
                _gameMaster.BattleRecords.SetStartTime();
            }

            yield return CreateBasicViewAndController();
            ChangeState(State.SETUP);
        }

        public override void Update()
        {
        }

        public override void DrawMockGUI()
        {
        }

        public override void TearDown()
        {
        }
    }

    /// <summary>
    /// PvP開始
    /// A PvP match starts the same way, both sides' moves coming from the socket afterwards.
    /// </summary>
    public class PvPState : BattleState
    {
        public PvPState(BattleMain main, BattleSnapShoot snapshoot = null) : base(main, snapshoot)
        {
        }

        public override void Start()
        {
            UnityUtils.StartCoroutine(PvPTask());
        }

        private IEnumerator PvPTask()
        {
            if (!IsRecovering || _main.GameMaster == null)
            {
                _main.GameStart();
            }
            _gameMaster = _main.GameMaster;
            // The battle's number and the exchange with the opponent (PvPEntry).
            if (!IsRecovering)
            {
                string error = null;
                yield return PvPEntry.Start(_gameMaster, _snapshoot, message => error = message);
                if (error != null)
                {
                    Disconnect(error);
                    yield break;
                }
            }
            SubscribePlayerDisconnect();
            yield return CreateBasicViewAndController();
            ChangeState(State.SETUP);
        }

        public override void Update()
        {
        }

        public override void DrawMockGUI()
        {
        }

        public override void TearDown()
        {
            UnSubscribePlayerDisconnect();
        }
    }
}
