using System.Collections;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Models
{
    /// <summary>
    /// 戦闘準備
    /// The two sides' panels and backstages are laid out, the wave is announced (the stage's
    /// start view on the first wave of a quest) and the side with the initiative takes the first
    /// turn.
    /// </summary>
    public class BattleSetupState : BattleState
    {
        public BattleSetupState(BattleMain main, BattleSnapShoot snapshoot = null) : base(main, snapshoot)
        {
        }

        public override void Start()
        {
            UnityUtils.StartCoroutine(SetupTask());
        }

        private IEnumerator SetupTask()
        {
            _gameMaster = _main.GameMaster;
            // The board's world (made hidden by CreateBasicViewAndController) comes into view.
            EvdeMex.App.ReversiD.Stages.WorldScene.Show();
            if (PlayerUI.Instance == null)
            {
                PlayerUI.Create();
            }
            if (EnemyUI.Instance == null)
            {
                EnemyUI.Create();
            }
            BackstagePresentation.Initialize(_gameMaster, PlayerUI.Instance, EnemyUI.Instance);
            // The touches on the pieces and the screen reach the battle through the mediator,
            // which hands each message this wave's game master.
            EvdeMex.App.ReversiD.Battles.Event.TouchEventMediator.Instance.Initialize(_gameMaster);
            ChargePresentation.Initialize(_gameMaster.ChargedValueRegistry);
            SelectedCellPresentation.Initialize();
            BuildBattleMenu(BattleEnvironment.Instance);
            // The stamps of the battle (the opponent's bubble; in PvP the player's palette).
            EvdeMex.App.ReversiD.Chat.ChatPresentation.Instance.Initialize(_gameMaster);

            var waveId = _gameMaster.Battle.WaveID;
            yield return BattleWarmup.AtlasTask(PieceAtlasTable.Instance.InitializeAtlasMap(PlayerType.PLAYER, _gameMaster.PlayersDeck.AllCards, false, ApplicationSettings.IsGameModePvP));
            yield return BattleWarmup.AtlasTask(PieceAtlasTable.Instance.InitializeAtlasMap(PlayerType.OPPONENT, _gameMaster.OpponentsDeck.AllCards, false, ApplicationSettings.IsGameModePvP));
            yield return BattleWarmup.PreInstantiate(waveId, _gameMaster.PlayersDeck.BackStage.AllEntries,
                _gameMaster.PlayersRegion, true, _gameMaster.SummonsRegistory);
            yield return BattleWarmup.PreInstantiate(waveId, _gameMaster.OpponentsDeck.BackStage.AllEntries,
                _gameMaster.OpponentsRegion, false, _gameMaster.SummonsRegistory);

            if (!_snapshootDoneBoardArrangement())
            {
                yield return BoardArrangement.SetPresetCharacter(_gameMaster);
            }
            // A resumed battle's bench is rebuilt from its snapshot (the turn's draw fills the slot played last).
            if (IsRecovering)
            {
                BackstagePresentation.Recovery(_gameMaster);
            }

            // The start screen goes once the board is ready.
            yield return StartupState.HideStartScreen();

            ChangeState(_gameMaster.IsPlayersTurn ? State.PLAYERS_TURN : State.OPPONENT_TURN);
        }

        private bool _snapshootDoneBoardArrangement()
        {
            return _snapshoot != null && _snapshoot.DoneSetupBoardArrangement != null
                   && _snapshoot.DoneSetupBoardArrangement.ContainsKey(_gameMaster.Battle.WaveID)
                   && _snapshoot.DoneSetupBoardArrangement[_gameMaster.Battle.WaveID];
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
}
