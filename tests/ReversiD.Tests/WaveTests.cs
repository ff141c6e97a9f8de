using System.IO;
using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.AI;
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.display;
using SimpleJSON;
using TouchScript;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace ReversiD.Tests
{
    // Job 3: a quest stage of two waves (two enemy decks), played by taps through both waves.
    public class WaveTests
    {
        [Fact]
        public void ATwoWaveQuestIsPlayedByTapsThroughBothWaves()
        {
            // This run's copy of the server's data: stage 1-1 gets two waves, each enemy deck a low HP
            // (each card 5) so a wave ends in a few moves.
            var questFile = Path.Combine(Game.DataDir, "battle/quest.txt");
            var deckFile = Path.Combine(Game.DataDir, "battle/enemydeck.txt");
            var quest = File.ReadAllText(questFile);
            var decks = File.ReadAllText(deckFile);
            var q = JSON.Parse(quest);
            q["data"]["area"][0]["stage"][0]["battle"].AsInt = 2;
            var d = JSON.Parse(decks);
            var deck = d["data"]["enemy_decks"][0];
            for (var i = 0; i < deck["card"].Count; i++) { deck["card"][i]["hp"].AsInt = 5; deck["card"][i]["max_hp"].AsInt = 5; }
            d["data"]["enemy_decks"].Add(JSON.Parse(deck.ToString()));
            File.WriteAllText(questFile, q.ToString());
            File.WriteAllText(deckFile, d.ToString());

            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            try
            {
                Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell", "QuestStageCell", "DeckSelectButton", "btn_mc");
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestBattleTests.CurrentGame() != null, 30), "no battle:\n" + Game.Texts);

                // Each player's turn: the move the game's AI picks, made by touching the bench card's
                // touch area and then the cell.
                GameMaster game = null;
                var movesInWave = new int[3];
                var lastTurn = -1;
                var tries = 0;
                Assert.True(Game.RunUntil(() => {
                    game = QuestBattleTests.CurrentGame() ?? game;
                    if (Stage.VisibleNames().Contains("battleClearView")) { return true; }
                    if (Stage.VisibleNames().Contains("AlertButton_LIGHT_BROWN_2")) { Stage.Tap("AlertButton_LIGHT_BROWN_2"); Game.RunFor(0.5); return false; }
                    var turn = BattleState.CurrentState as PlayersTurnState;
                    var key = game.Battle.WaveID * 1000 + game.TurnCount;
                    if (turn == null || !turn.EnableInteraction || key == lastTurn) { return false; }
                    // Every card on the player's bench has its touch area.
                    foreach (var card in game.PlayersDeck.BackStage.AllEntries.Where(c => c != null))
                    {
                        Assert.True(PieceInteractionProxy.Instance.GetPieceInstance(card.UqId) != null, "wave " + game.Battle.WaveID + ": no touch area holds the bench card " + card.UqId);
                    }
                    Assert.True(++tries <= 5, "five touches made no move at wave " + game.Battle.WaveID + " turn " + game.TurnCount);
                    var choice = new PlaceRsvCommand();
                    new LegacyAIWorker(game.Clone(), game.PlayersRegion, choice, false).DoWork();
                    TouchManager.Tap(PieceInteractionProxy.Instance.GetPieceInstance(choice.UqId).gameObject);
                    Game.RunFor(0.2);
                    var cell = GameBoardView.Instance[choice.Col, choice.Row];
                    Input.SimulateTouch(Camera.main.WorldToScreenPoint(cell.transform.position), TouchPhase.Began);
                    Game.RunFor(0.5);
                    if (!turn.EnableInteraction) { lastTurn = key; movesInWave[game.Battle.WaveID]++; tries = 0; }
                    return false;
                }, 400), "the battle did not end: moves " + string.Join("/", movesInWave));

                // Both waves were played by taps; the stage ends on the second wave's result.
                Assert.Equal(2, game.Battle.WaveID);
                Assert.True(movesInWave[1] > 0 && movesInWave[2] > 0, "moves " + string.Join("/", movesInWave));
                var won = game.PlayersDeck.CurrentHP > game.OpponentsDeck.CurrentHP;
                Assert.Equal(won ? BattleResult.CLEAR : BattleResult.LOSE, game.Battle.Result);

                var button = Stage.VisibleNames().Contains("btn_top") ? "btn_top" : "btn_giveup";
                Assert.True(Game.RunUntil(() => {
                    Stage.Tap(button);
                    Game.RunFor(1);
                    return SceneManager.GetSceneByName("Main").IsValid() && !SceneManager.GetSceneByName("BattleMain").IsValid();
                }, 60), "not back on Main:\n" + Game.Texts);
            }
            finally
            {
                File.WriteAllText(questFile, quest);
                File.WriteAllText(deckFile, decks);
                if (SceneManager.GetSceneByName("BattleMain").IsValid())
                {
                    BattleSnapShoot.DeleteQuestSnapShoot();
                    ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
                }
                Game.RunUntil(() => Stage.VisibleNames().Contains("TAB_PVP_BATTLE"), 30);
                Game.Tap("TAB_PVP_BATTLE");
                Game.ClosePopupsUntil("VSCPUButton");
            }
        }
    }
}
