using System.IO;
using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.AI;
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.display;
using SimpleJSON;
using TouchScript;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace ReversiD.Tests
{
    // Job 3: a quest stage of two waves (洞窟, "battle": 2), played by taps into its second wave against the
    // second enemy deck the server's data holds for it (/battle/enemydeck of its stage_id).
    public class WaveTests
    {
        [Fact]
        public void ATwoWaveStageIsPlayedByTapsIntoItsSecondWaveAgainstItsSecondDeck()
        {
            // This run's copy of the server's data: each first enemy deck a low HP (each card 20) so the first
            // wave ends at the player's next put after the computer's first has hit the player.
            var deckFile = Path.Combine(Game.DataDir, "battle/enemydeck.txt");
            var decks = File.ReadAllText(deckFile);
            var d = JSON.Parse(decks);
            foreach (JSONNode deck in new[] { d["data"] }.Concat(d["by"]["cases"].Childs).Select(answer => answer["enemy_decks"][0]))
            {
                foreach (JSONNode card in deck["card"].Childs) { card["hp"].AsInt = 20; card["max_hp"].AsInt = 20; }
            }
            File.WriteAllText(deckFile, d.ToString());
            var stages = Game.ServerData("/battle/quest")["area"][0]["stage"];
            var second = JSON.Parse(decks)["by"]["cases"][stages[1]["stage_id"].Value]["enemy_decks"][1]["card"].Childs.Select(c => c["card_id"].Value).OrderBy(c => c).ToList();

            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            try
            {
                // 洞窟 opens once 草原 is cleared (its start and clear, as the battle's end sends them).
                Game.Ask("/battle/start", new JSONClass { { "stage_id", stages[0]["stage_id"].Value } });
                Game.Ask("/battle/regist", new JSONClass { { "result", "clear" } });
                APICacheTable.Unset(QuestAPICache.KEY);
                Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell");
                Assert.True(Game.RunUntil(() => Game.Shows(stages[1]["stage_name"].Value) && Stage.VisibleNames().Contains("Icon_Cleared"), 20), "no stage list:\n" + Game.Texts);
                Game.Tap(stages[1]["stage_name"].Value);
                Game.TapThrough("DeckSelectButton", "btn_mc");
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestBattleTests.CurrentGame() != null, 30), "no battle:\n" + Game.Texts);

                // Each player's turn: the move the game's AI picks, made by touching the bench card's
                // touch area and then the cell, until a move of the second wave is made.
                GameMaster game = null;
                var movesInWave = new int[3];
                var lastTurn = -1;
                var tries = 0;
                var endOfFirst = 0;
                Assert.True(Game.RunUntil(() => {
                    game = QuestBattleTests.CurrentGame() ?? game;
                    if (movesInWave[2] > 0) { return true; }
                    if (game.Battle.WaveID == 1 && game.Battle.HasResult) { endOfFirst = game.Battle.BattleEndHP_Player; }
                    if (Stage.VisibleNames().Contains("AlertButton_LIGHT_BROWN_2")) { Stage.Tap("AlertButton_LIGHT_BROWN_2"); Game.RunFor(0.5); return false; }
                    var turn = BattleState.CurrentState as PlayersTurnState;
                    var key = game.Battle.WaveID * 1000 + game.TurnCount;
                    if (turn == null || !turn.EnableInteraction || key == lastTurn) { return false; }
                    // Every card on the player's bench has its touch area.
                    foreach (var card in game.PlayersDeck.BackStage.AllEntries.Where(c => c != null))
                    {
                        Assert.True(PieceInteractionProxy.Instance.GetPieceInstance(card.UqId) != null, "wave " + game.Battle.WaveID + ": no touch area holds the bench card " + card.UqId);
                    }
                    // The second wave starts with the HP the player ended the first with, and its HP bar on the screen shows it.
                    if (game.Battle.WaveID == 2 && movesInWave[2] == 0 && tries == 0)
                    {
                        Assert.True(endOfFirst > 0 && endOfFirst < game.PlayersDeck.OriginalTotalHP, "the first wave ended at " + endOfFirst + "/" + game.PlayersDeck.OriginalTotalHP);
                        Assert.Equal(endOfFirst, game.PlayersDeck.CurrentHP);
                        Assert.Equal(endOfFirst, PlayerUI.Instance.Hpbar.Current);
                        Assert.NotNull(PlayerUI.Instance.Hpbar.stage);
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
                }, 90), "no move of the second wave: moves " + string.Join("/", movesInWave) + "\n" + Game.Texts);

                // The first wave was won by taps; the second is played against the stage's second deck.
                Assert.True(movesInWave[1] > 0, "moves " + string.Join("/", movesInWave));
                Assert.Equal(second, game.OpponentsDeck.AllCards.Select(c => c.Id).OrderBy(c => c).ToList());

                // Given up from the battle menu at the player's next turn: the quest ends with no clear (洞窟 stays to be cleared).
                Assert.True(Game.RunUntil(() => (BattleState.CurrentState as PlayersTurnState)?.EnableInteraction == true, 60), "no player's turn:\n" + Game.Texts);
                TouchManager.Tap(GameObject.Find("menuHitArea"));
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("giveup"), 10), "no battle menu:\n" + Game.Texts);
                Stage.Tap("giveup");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("btn_giveup"), 20), "no give-up screen:\n" + Game.Texts);
                Stage.Tap("btn_giveup");
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("Main").IsValid() && !SceneManager.GetSceneByName("BattleMain").IsValid(), 30), "not back on Main:\n" + Game.Texts);
            }
            finally
            {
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
