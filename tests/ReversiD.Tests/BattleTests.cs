using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.AI;
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Views;
using pumpkin.display;
using TouchScript;
using UnityEngine;
using UnityEngine.SceneManagement;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using SimpleJSON;
using Xunit;

namespace ReversiD.Tests
{
    // Job 3's rules: GameMaster and its turns, played by GameAI's worker on both sides.
    public class BattleTests
    {
        private static void SixBySixBoard()
        {
            var cells = new List<string>();
            for (var y = 0; y < 6; y++)
            {
                for (var x = 0; x < 6; x++)
                {
                    var v = ((x == 2 && y == 2) || (x == 3 && y == 3)) ? "W" : ((x == 3 && y == 2) || (x == 2 && y == 3)) ? "B" : "";
                    cells.Add("{\"type\":\"normal\",\"value\":\"" + v + "\",\"owner\":\"\",\"kado\":false}");
                }
            }
            GameBoardModel.InitializeBoardsWithJSON("[{\"id\":\"0\",\"board\":[" + string.Join(",", cells) + "]}]");
        }

        private static IDeck Deck(string prefix, int id, int hp, int atk, string firstCardsSkill = null)
        {
            var cards = new List<IBattleCard>();
            for (var i = 0; i < 16; i++)
            {
                cards.Add(BattleCard.InitializeWithJSON(JSON.Parse("{\"card_id\":\"" + prefix + i + "\",\"card_uqid\":\"" + prefix + "u" + i +
                    "\",\"name\":\"" + prefix + i + "\",\"hp\":" + hp + ",\"attack\":" + atk + ",\"level\":1,\"max_level\":10,\"tribe\":\"g\"" +
                    (i == 0 && firstCardsSkill != null ? ",\"skill1\":" + firstCardsSkill : "") + "}")));
            }
            return new BattleDeck(id, prefix + "u0", cards);
        }

        private static GameMaster NewGame(int playerAtk, int enemyAtk)
        {
            // A quest's battle, whatever battle a test before played (the tests share one game).
            EvdeMex.App.ReversiD.Common.Models.ApplicationSettings.GameMode = GameMode.QUEST;
            SixBySixBoard();
            var gm = new GameMaster();
            gm.Initialize(Deck("p", 1, 500, playerAtk), Deck("e", BattleDeck.ENEMY_DECK_ID, 500, enemyAtk), "0");
            return gm;
        }

        /// <summary>One turn as the AI plays it; returns the other side's HP lost, or -1 on a pass.</summary>
        private static int PlayTurn(GameMaster gm, out int flips)
        {
            flips = 0;
            var region = gm.CurrentRegion;
            gm.Draw(region, TraverseContext.NORMAL);
            var deck = gm.GetDeckByRegion(region);
            if (deck.IsEmpty || !gm.Board.HasPuttableCell(region))
            {
                gm.Pass(TraverseContext.NORMAL);
                return -1;
            }
            var command = new PlaceRsvCommand();
            new LegacyAIWorker(gm.Clone(), region, command, false).DoWork();
            var other = gm.GetDeckByRegion(region == gm.PlayersRegion ? gm.OpponentsRegion : gm.PlayersRegion);
            var before = other.CurrentHP;
            flips = gm.Board.TestPuttingPiece(region, command.Col, command.Row).Flips.Count;
            gm.PutPiece(region, deck.BackStage.GetCardByUqId(command.UqId), command.Col, command.Row, TraverseContext.NORMAL);
            return before - other.CurrentHP;
        }

        [Fact]
        public void AWholeBattlePlaysToItsResult()
        {
            var gm = NewGame(300, 50);
            for (var turn = 0; turn < 100 && !gm.UpdateBattleResult(true); turn++)
            {
                int flips;
                PlayTurn(gm, out flips);
            }
            Assert.True(gm.Battle.HasResult);
            // The stronger side, the player, wins the quest.
            Assert.Equal(BattleResult.CLEAR, gm.Battle.Result);
            Assert.True(gm.Battle.BattleEndHP_Player > gm.Battle.BattleEndHP_Opponent);
        }

        /// <summary>
        /// The computer's choice scores each card's skill (EntryScorer): a heal card (the game's own
        /// HL_1) is kept while its side's HP is full, where a plain card of the same attack scores
        /// better, and played once its side has lost half its HP.
        /// </summary>
        [Fact]
        public void TheComputerPlaysItsHealCardWhereItsSkillScoresBest()
        {
            System.Func<bool, string> choice = halfHP =>
            {
                SixBySixBoard();
                var gm = new GameMaster();
                var heal = "{\"id\":\"HL_1\",\"name\":\"heal\",\"level\":1,\"max_level\":5,\"keep\":false,\"birth\":\"3D\",\"die\":\"END\",\"exec\":\"5J\",\"method\":\"ByFlip\",\"value\":{\"absl\":20}}";
                gm.Initialize(Deck("p", 1, 500, 100, heal), Deck("e", BattleDeck.ENEMY_DECK_ID, 500, 100, heal), "0");
                var region = gm.CurrentRegion;
                var deck = gm.GetDeckByRegion(region);
                // Its backstage: the heal card first, then a plain card.
                var cards = deck.AllCards.Take(2).ToList();
                deck.BackStage.RemoveAll();
                deck.RestCards.RemoveAll(c => cards.Contains(c));
                cards.ForEach(c => deck.BackStage.Add(c));
                if (halfHP) { deck.CurrentHP = deck.TotalHP / 2; }
                var command = new PlaceRsvCommand();
                new LegacyAIWorker(gm.Clone(), region, command, false).DoWork();
                return command.UqId;
            };
            Assert.EndsWith("u1", choice(false));
            Assert.EndsWith("u0", choice(true));
        }

        [Fact]
        public void APlacementFlipsAndDamagesByTheCardsAttack()
        {
            var weak = NewGame(100, 100);
            int flips;
            var damage = PlayTurn(weak, out flips);
            Assert.True(flips >= 1);
            Assert.True(damage > 0);

            var strong = NewGame(300, 100);
            int strongFlips;
            var strongDamage = PlayTurn(strong, out strongFlips);
            Assert.Equal(flips, strongFlips);
            Assert.Equal(damage * 3, strongDamage);
        }

        /// <summary>A deck's order sent after it took damage (ToJSON_simple) is taken by Replace.</summary>
        [Fact]
        public void ADamagedDecksExportedOrderIsTakenByReplace()
        {
            var damaged = Deck("p", 1, 500, 100);
            damaged.InitializeBackStage();
            damaged.CurrentHP -= 300;
            var other = Deck("p", 1, 500, 100);
            other.RestCards.Reverse();
            other.InitializeBackStage();
            other.Replace(damaged.ToJSON_simple());
            Assert.Equal(damaged.RestCards.Select(c => c.UqId), other.RestCards.Select(c => c.UqId));
            Assert.Equal(damaged.BackStage.AllEntries.Select(c => c.UqId), other.BackStage.AllEntries.Select(c => c.UqId));
        }

        /// <summary>A wave's stored KPI (AddBattleKPI) keeps its damage when the live KPI adds more.</summary>
        [Fact]
        public void AStoredKPIKeepsItsDamageWhenTheLiveOneAddsMore()
        {
            var kpi = new BattleKPI(Deck("p", 1, 500, 100), new FlipCounter());
            kpi.AddPhysicsDamage("pu1", 100);
            BattleKPI.AddBattleKPI(-1, -1, kpi);
            var stored = BattleKPI.AllBattleKPIs["-1_-1"];
            BattleKPI.AllBattleKPIs.Remove("-1_-1");
            kpi.AddPhysicsDamage("pu1", 50);
            Assert.Equal(100f, stored.AllCharaStats["pu1"].PhysicDamage);
        }

        /// <summary>
        /// The battle's views run their steps side by side in a parallel routine: a step that throws
        /// while another still runs, with no error handler, passes its exception on rather than
        /// ending the routine as finished.
        /// </summary>
        [Fact]
        public void AParallelRoutinesFailingStepIsThrownOnNotTakenForItsEnd()
        {
            var running = Enumerable.Repeat<object>(null, 10).GetEnumerator();
            var failing = Enumerable.Range(0, 1).Select<int, object>(i => throw new InvalidOperationException("a step failed")).GetEnumerator();
            var routine = EvdeMex.App.ReversiD.Utils.Routine.Parallel(running, failing);
            Assert.Throws<InvalidOperationException>(() => routine.MoveNext());
        }
    }

    /// <summary>
    /// Job 3 in the started game: home -> VS CPU -> quest -> area -> stage -> deck -> helper -> the
    /// Battle scene; each of the player's moves is a tap on a backstage card (its TouchScript touch
    /// area) and a finger on a board cell (Camera.main's ray), the computer answers with its own;
    /// the result screen shows the result the two sides' HP give, /battle/progress and
    /// /battle/regist are sent, and its button leads back to Main, then home (won, through the
    /// friend application to the helper, not a friend).
    /// </summary>
    public class QuestBattleTests
    {
        internal static GameMaster CurrentGame()
        {
            var main = UnityEngine.Object.FindObjectOfType<BattleMain>();
            return main == null ? null : main.GameMaster;
        }

        // The cells (6 * col + row) of job03's first quest, 草原 won by taps to a full board.
        static readonly int[] Cleared = { 8, 27, 0, 25, 13, 30, 9, 35, 10, 4, 5, 24, 33, 12, 23, 17 };

        [Fact]
        public void AQuestBattlePlayedByTapsEndsOnItsResultAndGoesBackHome()
        {
            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            // The dragon tab's helper, 龍之客, not the player's friend.
            Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell", "QuestStageCell", "DeckSelectButton", "tab_3_btn", "btn_mc");
            Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && CurrentGame() != null, 30), "no battle:\n" + Game.Texts);

            try
            {
                // The player's turns: a card of the backstage and a cell it may go to, both touched as a finger
                // does. The cells are those of a quest won by taps (Cleared; the computer answers each board
                // alike, the draws differ) with the backstage's first card; if the computer went elsewhere,
                // the game's own AI chooses (greedy: playing the whole quest, it lost every run seen).
                GameMaster game = null;
                var moves = 0;
                var lastTurn = -1;
                var tries = 0;
                PlaceRsvCommand put = null;
                Assert.True(Game.RunUntil(() => {
                    game = CurrentGame() ?? game;
                    if (BattleState.CurrentState is BattleEndState) { return true; }
                    // A side that can't move: the game's pass dialog, closed as the player does.
                    if (Stage.VisibleNames().Contains("AlertButton_LIGHT_BROWN_2")) { Stage.Tap("AlertButton_LIGHT_BROWN_2"); Game.RunFor(0.5); return false; }
                    var turn = BattleState.CurrentState as PlayersTurnState;
                    if (turn == null || !turn.EnableInteraction || game.TurnCount == lastTurn) { return false; }
                    // The turn's draw ran to its end, also once the deck has no card left to draw.
                    Assert.True(game.IsAlreadyDrawnThisTurn, "the draw of turn " + game.TurnCount + " did not finish");
                    // The piece put on the last turn stands on the board's view.
                    Assert.True(put == null || GameBoardView.Instance[put.Col, put.Row].HasPiece, "the piece put at " + put?.Col + "," + put?.Row + " is not on the board");
                    Assert.True(++tries <= 5, "five touches made no move at turn " + game.TurnCount);
                    var choice = new PlaceRsvCommand();
                    new LegacyAIWorker(game.Clone(), game.PlayersRegion, choice, false).DoWork();
                    var next = Cleared[Math.Min(game.TurnCount / 2, Cleared.Length - 1)];
                    if (game.Board.PuttableCells(game.PlayersRegion).Any(c => c.Col * 6 + c.Row == next))
                    {
                        choice.Place(next / 6, next % 6, game.PlayersDeck.BackStage.Entries[0].UqId);
                    }
                    var card = PieceInteractionProxy.Instance.GetPieceInstance(choice.UqId);
                    Assert.True(card != null, "no touch area holds the backstage card " + choice.UqId);
                    TouchManager.Tap(card.gameObject);
                    Game.RunFor(0.2);
                    var cell = GameBoardView.Instance[choice.Col, choice.Row];
                    Input.SimulateTouch(Camera.main.WorldToScreenPoint(cell.transform.position), TouchPhase.Began);
                    Game.RunFor(0.5);
                    if (!turn.EnableInteraction) { lastTurn = game.TurnCount; moves++; tries = 0; put = choice; }
                    return false;
                }, 400), "the battle did not end: " + moves + " moves");
                Assert.True(moves > 0);

                // The result screen: won, as the HP left on both sides give (on a full board, the larger share of its total).
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("battleClearView"), 60), "no result screen:\n" + Game.Texts);
                var result = game.Battle.Result;
                Assert.True(game.PlayersDeck.CurrentHP > 0 && (game.OpponentsDeck.CurrentHP <= 0
                    || (long)game.PlayersDeck.CurrentHP * game.OpponentsDeck.TotalHP > (long)game.OpponentsDeck.CurrentHP * game.PlayersDeck.TotalHP), "lost: " + game.PlayersDeck.CurrentHP + " to " + game.OpponentsDeck.CurrentHP);
                Assert.Equal(BattleResult.CLEAR, result);
                Assert.True(Game.Shows("STAGE CLEAR"), Game.Texts);
                // Its rewards as the game's reward views name them (the gold the server's result gives);
                // the computer's stamps (its deck's, job 17) came during the battle.
                Assert.True(Game.Shows(string.Format("{0:#,0}金幣", Game.ServerData("/battle/progress")["reward"]["gold"].AsInt)), Game.Texts);
                Assert.NotEmpty(game.BattleRecords.BattleStamps);

                // Won, its btn_top offers the friend application to the helper: its name and its card (a dragon's
                // piece), whose yes sends the request (/friend/apply) and says so.
                var helper = Game.ServerData("/battle/helper")["helper_list"]["dragon"][0];
                Assert.True(Game.RunUntil(() => {
                    if (Game.Shows("申請成為戰友嗎？")) { return true; }
                    Stage.Tap("btn_top");
                    Game.RunFor(1);
                    return false;
                }, 30), "no friend application:\n" + Game.Texts);
                Assert.True(Game.Shows(helper["user_name"].Value), Game.Texts);
                Assert.Equal((int)Tribe.DRAGON, ((MovieClip)Stage.Find("tribe_mc")).currentFrame);
                Stage.Tap("yes_btn");
                Assert.True(Game.RunUntil(() => Game.Shows("已送出戰友申請。"), 20), "the request was not sent:\n" + Game.Texts);
                Stage.Tap("AlertButton_LIGHT_BROWN_2");

                // Its button back to the top, then Main.
                Assert.True(Game.RunUntil(() => {
                    Stage.Tap("btn_top");
                    Game.RunFor(1);
                    return SceneManager.GetSceneByName("Main").IsValid() && !SceneManager.GetSceneByName("BattleMain").IsValid();
                }, 60), "not back on Main:\n" + Game.Texts);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("TAB_PVP_BATTLE"), 30), "no tab bar:\n" + string.Join(", ", Stage.VisibleNames()));
                // The header shows the gold the server now keeps for the user.
                Assert.True(Game.RunUntil(() => Game.Shows(Game.Ask("/member/getuserdata")["data"]["gold"].Value), 10), "the header's gold is not the server's:\n" + Game.Texts);
            }
            finally
            {
                // A test that stops inside the battle leaves the shared game on Main for the next.
                if (SceneManager.GetSceneByName("BattleMain").IsValid())
                {
                    BattleSnapShoot.DeleteQuestSnapShoot();
                    ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
                    Game.RunUntil(() => Stage.VisibleNames().Contains("TAB_PVP_BATTLE"), 30);
                }
            }
            Game.Tap("TAB_PVP_BATTLE");
            Game.ClosePopupsUntil("VSCPUButton");
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 20), "not back home:\n" + string.Join(", ", Game.Names()));
        }

        /// <summary>
        /// 草原 lost by taps to a wipe-out (job03's cells; the computer's colour fills the board at T23): the LOSE
        /// view shows the player's HP bar run down to 0 (BattleEndState's ExtraHPAnimation), not its HP/1024.
        /// </summary>
        [Fact]
        public void AQuestLostByAWipeOutRunsThePlayersHPBarDownToZero()
        {
            int[] worst = { 8, 6, 13, 28, 2, 10, 4, 18, 16, 22 };
            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            try
            {
                Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell", "QuestStageCell", "DeckSelectButton", "btn_mc");
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && CurrentGame() != null, 30), "no battle:\n" + Game.Texts);
                var game = CurrentGame();
                Assert.True(Game.RunUntil(() => {
                    if (Stage.VisibleNames().Contains("btn_retry")) { return true; }
                    if (Stage.VisibleNames().Contains("AlertButton_LIGHT_BROWN_2")) { Stage.Tap("AlertButton_LIGHT_BROWN_2"); Game.RunFor(0.5); return false; }
                    var turn = BattleState.CurrentState as PlayersTurnState;
                    if (turn == null || !turn.EnableInteraction) { return false; }
                    var cells = game.Board.PuttableCells(game.PlayersRegion);
                    var cell = cells.FirstOrDefault(c => c.Col * 6 + c.Row == worst[Math.Min(game.TurnCount / 2, worst.Length - 1)]) ?? cells.FirstOrDefault();
                    if (cell == null) { return false; }
                    TouchManager.Tap(PieceInteractionProxy.Instance.GetPieceInstance(game.PlayersDeck.BackStage.Entries[0].UqId).gameObject);
                    Game.RunFor(0.2);
                    Input.SimulateTouch(Camera.main.WorldToScreenPoint(GameBoardView.Instance[cell.Col, cell.Row].transform.position), TouchPhase.Began);
                    Game.RunFor(0.5);
                    return false;
                }, 300), "no LOSE view at turn " + game.TurnCount + ":\n" + Game.Texts);
                Assert.True(game.Board.CompleteOccupation(game.OpponentsRegion), "not a wipe-out");
                Assert.True(game.PlayersDeck.CurrentHP > 1024 && Game.Shows("LOSE"), game.PlayersDeck.CurrentHP + ":\n" + Game.Texts);
                Assert.Equal(0, PlayerUI.Instance.Hpbar.Current);
                Assert.True(Game.RunUntil(() => { Stage.Tap("btn_giveup"); Game.RunFor(1); return SceneManager.GetSceneByName("Main").IsValid() && !SceneManager.GetSceneByName("BattleMain").IsValid(); }, 60), "not back on Main:\n" + Game.Texts);
            }
            finally
            {
                Game.LeaveBattle();
            }
            Game.Tap("TAB_PVP_BATTLE");
            Game.ClosePopupsUntil("VSCPUButton");
        }
    }
}
