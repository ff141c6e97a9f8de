using System.Collections;
using System.Text.RegularExpressions;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Battles.Models
{
    /// <summary>
    /// 起動
    /// The start of each wave: the battle's resources are made ready, then the battle starts as
    /// a quest (against the computer) or as a PvP match.
    /// </summary>
    public class StartupState : BattleState
    {
        public StartupState(BattleMain main, BattleSnapShoot snapshoot = null) : base(main, snapshoot)
        {
        }

        public override void Start()
        {
            UnityUtils.StartCoroutine(StartupTask());
        }

        private IEnumerator StartupTask()
        {
            BattleEmbededResourceLoader.Initialize();
            // The swfs are loaded at login already; a battle started without them (a test, a
            // recovery straight into the battle) loads what is missing.
            yield return EvdeMex.App.ReversiD.Presentations.BattleWarmup.InitializeSwfBundles_PreBattleCommon();
            yield return EvdeMex.App.ReversiD.Presentations.BattleWarmup.InitializeSwfBundles_BattleCommon();
            // The guide of the first play and the how-to battle is drawn from the opening battle's swfs.
            if (ApplicationSettings.IsGameModeFirstPlay || ApplicationSettings.IsGameModeHowToBattle)
            {
                yield return EvdeMex.App.ReversiD.Presentations.BattleWarmup.InitializeSwfBundles_OpeningBattle();
            }
            // A quest's stage (its first wave) shows its start screen, a PvP match its loading
            // screen, while the battle gets ready; BattleSetupState hides them.
            yield return ShowStartScreen();
            SetProgress(0.2f);
            yield return EvdeMex.App.ReversiD.Presentations.BattleWarmup.WarmUp(ApplicationSettings.IsGameModeFirstPlay, IsRecovering);
            SetProgress(0.5f);
            // The boards' layouts (/common/getboard, loaded by the main scene) for this battle.
            yield return EvdeMex.App.ReversiD.Bridge.MainBattleBridge.GetGameBoardDef(null);
            // The special cells' art (owner, tribe and effect marks on the board).
            yield return SpecialCellLoader.InitializeExternalResources();
            SetProgress(0.7f);

            // A quest chosen in the main scene enters here: enemy decks, /battle/start and the
            // decks of every wave (a recovered battle or a later wave has them already).
            if (!ApplicationSettings.IsGameModePvP && !IsRecovering && QuestEntry.IsRequired)
            {
                string error = null;
                yield return QuestEntry.Run(BattleEnvironment.Instance, message => error = message);
                if (error != null)
                {
                    UnityUtils.StartCoroutine(HideStartScreen());
                    Disconnect(error);
                    yield break;
                }
                // The how-to battle's waves as its lessons need them (BattleScenario): the cards each wave plays, the enemy's HP.
                var registry = EvdeMex.App.ReversiD.Battles.Core.Models.DeckRegistry.Instance;
                foreach (var waveId in ApplicationSettings.IsGameModeHowToBattle ? new System.Collections.Generic.List<int>(registry.EnemysDecks.Keys) : new System.Collections.Generic.List<int>())
                {
                    BattleScenario.SetUpHowToBattleSituation_PlayersDeck(registry.PlayersDecks[waveId], waveId);
                    BattleScenario.SetUpHowToBattleSituation_EnemysDeck(registry.EnemysDecks[waveId], waveId);
                }
            }
            // The first play's decks are the game's own (BattleScenario's resources), for its one wave.
            if (ApplicationSettings.IsGameModeFirstPlay && !IsRecovering)
            {
                var rgen = new EvdeMex.App.ReversiD.Battles.Core.Models.StandardRandomSeedGenFactory().Create();
                EvdeMex.App.ReversiD.Battles.Core.Models.DeckRegistry.Instance.RegisterEnemyDecks(BattleScenario.BuildEnemyDeck(), false, rgen);
                EvdeMex.App.ReversiD.Battles.Core.Models.DeckRegistry.Instance.RegisterPlayersDecks(1, BattleScenario.BuildFirstPlayDeck(), false, rgen);
            }
            // A PvP match handed over by the main scene enters here: both decks, and the host's
            // /pvpbattle/start (PvPEntry, the PvP counterpart of QuestEntry).
            if (ApplicationSettings.IsGameModePvP && !IsRecovering && PvPEntry.IsRequired)
            {
                string error = null;
                yield return PvPEntry.Run(BattleEnvironment.Instance, message => error = message);
                if (error != null)
                {
                    UnityUtils.StartCoroutine(HideStartScreen());
                    Disconnect(error);
                    yield break;
                }
            }
            SetProgress(1f);
            ChangeState(ApplicationSettings.IsGameModePvP ? State.START_PvP : State.START_QUEST);
        }

        private static bool sPvPLoadingShown;

        /// <summary>
        /// The start screen shown goes (the board is ready).
        /// </summary>
        internal static IEnumerator HideStartScreen()
        {
            if (BattleStartView.Instance != null)
            {
                yield return BattleStartView.Instance.Hide();
            }
            if (sPvPLoadingShown)
            {
                sPvPLoadingShown = false;
                yield return PvPLoadingView.Instance.Hide();
            }
        }

        /// <summary>
        /// A quest's first wave shows its start screen (the how-to battle has its own titles), a
        /// PvP match handed over by the main scene its loading screen.
        /// </summary>
        private IEnumerator ShowStartScreen()
        {
            // The swfs of the PvP screens (the loading screen, the opponent thinking).
            if (ApplicationSettings.IsGameModePvP && !LinkageSWF.IsLoadedSwf(LinkageSWF.BATTLE_PVP))
            {
                yield return LinkageSWF.LoadSwfs(LinkageSWF.BATTLE_PVP);
            }
            if (!ApplicationSettings.IsGameModePvP && !ApplicationSettings.IsGameModeHowToBattle && !IsRecovering && QuestEntry.IsRequired)
            {
                // The view's own hold on its swfs, which its Destroy gives back.
                yield return LinkageSWF.LoadSwfs(LinkageSWF.BATTLE_START, LinkageSWF.COMMON_ICON);
                var env = BattleEnvironment.Instance;
                int stageNo;
                // The stage's number within its area: the last digits of its id ("1-4" is 4).
                int.TryParse(Regex.Match(env.StageID ?? string.Empty, "\\d+$").Value, out stageNo);
                BattleStartView.Create(env.AreaEnv, env.AreaID, env.AreaBossTribe, stageNo, env.AreaName, env.StageName, env.IsEvent, env.IsBonusArea);
                yield return BattleStartView.Instance.Show();
            }
            else if (ApplicationSettings.IsGameModePvP && !IsRecovering && PvPEntry.IsRequired)
            {
                sPvPLoadingShown = true;
                PvPLoadingView.Instance.SetNavLabel(PvP.Instance.PvPType);
                yield return PvPLoadingView.Instance.Show();
            }
        }

        private void SetProgress(float progress)
        {
            if (BattleStartView.Instance != null && BattleStartView.Instance.Loading != null)
            {
                BattleStartView.Instance.Loading.Progress = progress;
            }
            else if (sPvPLoadingShown)
            {
                PvPLoadingView.Instance.Progress = progress;
            }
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
