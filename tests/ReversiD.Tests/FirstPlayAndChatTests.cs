using System;
using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Views;
using TouchScript;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Chat;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace ReversiD.Tests
{
    // Jobs 15 and 17: a new player's first play, and the stamps of a battle.
    public class FirstPlayAndChatTests
    {
        private const string NEW_PLAYER_SETTING = "REVERSID_NEW_PLAYER";

        /// <summary>
        /// Back to the title the game's own way (ApplicationMain.Restart, what the menu's title item
        /// runs) with the device's account as PlayerPrefs hold it, and logged in again.
        /// </summary>
        private static void LogInAgain(Func<bool> arrived, double seconds)
        {
            UserManager.Instance.InitWithSession(new ImmutableSessionModel());
            ApplicationMain.Instance.StartCoroutine(ApplicationMain.Instance.Restart(TabContent.UNKNOWN, false));
            Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName(ApplicationMain.TITLE_SCENE).IsValid() && Stage.VisibleNames().Contains("start_btn"), 30),
                "no title screen: " + string.Join(", ", Stage.VisibleNames()));
            Game.Tap("start_btn");
            Assert.True(Game.RunUntil(arrived, seconds), "not arrived: " + string.Join(", ", Stage.VisibleNames()) + "\n" + Game.Texts);
        }

        /// <summary>
        /// Job 15: a new device (the server's new member) starts the first play at its intro; each
        /// step's end is recorded (/member/firstplaylog) and moves the player to the next, kept by
        /// the server (/member/getuserdata): the intro read to its end, the first-play battle
        /// played by taps to its win, the tribe test, then the how-to battle with the deck the
        /// tribe's record gave. The old account is then used again, back at home.
        /// </summary>
        [Fact]
        public void Job15_ANewPlayerStartsAtTheIntroAndEachStepIsRecorded()
        {
            Game.StartAtHome();
            // The account in use (PlayerPrefs may hold another device's made by an earlier test).
            string uuid = UserManager.Instance.Session.UUID;
            string salt = UserManager.Instance.Session.Salt;
            ulong oldUser = UserManager.Instance.User.UserId;
            try
            {
                Environment.SetEnvironmentVariable(NEW_PLAYER_SETTING, "1");
                PlayerPrefs.DeleteKey(ImmutableSessionModel.UUID_KEY);
                PlayerPrefs.DeleteKey(ImmutableSessionModel.SALT_KEY);
                LogInAgain(() => Stage.VisibleNames().Contains("IntroView"), 60);
                Assert.NotEqual(oldUser, UserManager.Instance.User.UserId);
                Assert.Equal(FirstPlayStatus.INTRO, FirstPlayHelper.Status);

                for (int page = 0; page < 10 && Stage.VisibleNames().Contains("pages_mc"); page++)
                {
                    Game.Tap("pages_mc");
                }
                Assert.True(Game.RunUntil(() => FirstPlayHelper.Status == FirstPlayStatus.INTRO_BATTLE, 15), "the intro's end was not recorded: " + FirstPlayHelper.Status);
                Assert.Equal(GameMode.FIRST_PLAY, ApplicationSettings.GameMode);
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName(ApplicationScene.BattleMain.ToString()).IsValid(), 20), "no first-play battle");

                // The first-play battle is played with the game's own decks (Resources) and its
                // scenario's moves: the computer moves first, as the scenario says.
                GameMaster game = null;
                Assert.True(Game.RunUntil(() => (game = UnityEngine.Object.FindObjectOfType<BattleMain>()?.GameMaster) != null && game.PlayersDeck != null, 40), "no first-play game");
                Func<string, string[]> cardsOf = name => JSON.Parse(Resources.Load<TextAsset>("Jsons/" + name).text).Childs.Select(c => c["card_id"].Value).OrderBy(id => id).ToArray();
                Assert.Equal(cardsOf("firstplay_deck_player"), DeckRegistry.Instance.PlayersDecks[1].AllCards.Select(c => c.Id).OrderBy(id => id).ToArray());
                Assert.Equal(cardsOf("firstplay_deck_enemy"), DeckRegistry.Instance.EnemysDecks[1].AllCards.Select(c => c.Id).OrderBy(id => id).ToArray());
                var scenario = JSON.Parse(Resources.Load<TextAsset>("Jsons/senario").text)["firstPlay"]["battle"][0]["scenario"];
                Func<int, JSONNode> move = turn => scenario.Childs.First(m => m["turn"].AsInt == turn);
                Assert.True(Game.RunUntil(() => BattleState.CurrentState is PlayersTurnState && ((PlayersTurnState)BattleState.CurrentState).EnableInteraction, 60), "no player's turn: " + BattleState.CurrentState + " at turn " + game.TurnCount);
                Assert.Equal(2, game.TurnCount);
                Assert.Equal(game.OpponentsRegion, game.Board[move(1)["col"].AsInt, move(1)["row"].AsInt].Region);
                var first = game.Board[move(1)["col"].AsInt, move(1)["row"].AsInt];
                Assert.True(first.HasCard && game.OpponentsDeck.AllCards.Any(c => c.UqId == first.Card.UqId), "the enemy's first move holds no card of its deck");
                // The player's moves: the first play chooses the card (the backstage's third), the
                // player's finger goes on the cell its scenario names.
                var lastTurn = -1;
                var tries = 0;
                Assert.True(Game.RunUntil(() => {
                    game = UnityEngine.Object.FindObjectOfType<BattleMain>()?.GameMaster ?? game;
                    if (BattleState.CurrentState is BattleEndState || FirstPlayHelper.Status != FirstPlayStatus.INTRO_BATTLE) { return true; }
                    var turn = BattleState.CurrentState as PlayersTurnState;
                    if (turn == null || !turn.EnableInteraction || game.TurnCount == lastTurn) { return false; }
                    Assert.True(++tries <= 5, "five touches made no move at turn " + game.TurnCount);
                    var chosen = game.PlayersDeck.BackStage.AllEntries[2].UqId;
                    int col = move(game.TurnCount)["col"].AsInt, row = move(game.TurnCount)["row"].AsInt;
                    Input.SimulateTouch(Camera.main.WorldToScreenPoint(GameBoardView.Instance[col, row].transform.position), TouchPhase.Began);
                    Game.RunFor(0.5);
                    if (turn.EnableInteraction) { return false; }
                    Assert.Equal(chosen, game.Board[col, row].Card?.UqId);
                    lastTurn = game.TurnCount;
                    tries = 0;
                    return false;
                }, 120), "the first-play battle did not end at turn " + game.TurnCount);
                // Won once the enemy's HP ran out, its end recorded (/member/firstplaylog INTRO_BATTLE_END).
                Assert.Equal(BattleResult.CLEAR, game.Battle.Result);
                Assert.True(game.OpponentsDeck.CurrentHP <= 0);
                Assert.True(Game.RunUntil(() => FirstPlayHelper.Status == FirstPlayStatus.TRIBE_TEST, 60), "the battle's end was not recorded: " + FirstPlayHelper.Status);

                // The server keeps the step: the user's data gives it back.
                bool answered = false;
                UserManager.Instance.RetrieveUserData(error => answered = true, true);
                Assert.True(Game.RunUntil(() => answered, 15), "no user data");
                Assert.Equal(FirstPlayStatus.TRIBE_TEST, FirstPlayHelper.Status);

                // The tribe test (questions skipped), a tribe chosen and confirmed: its end is
                // recorded with the first deck the server gives, and the how-to battle starts with
                // that deck.
                foreach (var name in new[] { "start_btn", "skip_btn", "g713", "ok_btn", "是" })
                {
                    Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains(name) || Game.Shows(name), 60), "no " + name + ": " + string.Join(", ", Stage.VisibleNames()));
                    Game.Tap(name);
                }
                Assert.True(Game.RunUntil(() => FirstPlayHelper.Status == FirstPlayStatus.FIRST_BATTLE_START, 30), "the tribe test's end was not recorded: " + FirstPlayHelper.Status);
                Assert.True(Game.RunUntil(() => ApplicationSettings.GameMode == GameMode.HOW_TO_BATTLE && (game = UnityEngine.Object.FindObjectOfType<BattleMain>()?.GameMaster) != null && game.PlayersDeck != null, 60), "no how-to battle");
                var firstDeck = Game.ServerData("deck/list")["deck"]["list"][0]["card_uqid"].Childs.Select(c => c.Value).OrderBy(id => id).ToArray();
                Assert.Equal(firstDeck, game.PlayersDeck.AllCards.Select(c => c.UqId).OrderBy(id => id).ToArray());
            }
            finally
            {
                Environment.SetEnvironmentVariable(NEW_PLAYER_SETTING, null);
                PlayerPrefs.SetString(ImmutableSessionModel.UUID_KEY, uuid);
                PlayerPrefs.SetString(ImmutableSessionModel.SALT_KEY, salt);
                PlayerPrefs.Save();
                ApplicationSettings.GameMode = GameMode.UNKNOWN;
            }
            LogInAgain(() => SceneManager.GetSceneByName("Main").IsValid() && Stage.VisibleNames().Contains("TAB_PVP_BATTLE"), 60);
            Assert.Equal(oldUser, UserManager.Instance.User.UserId);
            Assert.True(FirstPlayHelper.Completed);
        }

        /// <summary>
        /// Job 17, NPC lines: the NPC of a battle speaks the stamp its wave's enemy deck names for a
        /// moment (/battle/enemydeck "stamp": timing ID11 = "my turn", after turn 3), through the
        /// battle's chat classes (the environment's wave, NPCChatProxy, its NPC and its actions).
        /// </summary>
        [Fact]
        public void Job17_TheNPCSpeaksTheStampItsWaveNames()
        {
            Game.StartAtHome();
            var cells = new System.Collections.Generic.List<string>();
            for (var i = 0; i < 36; i++)
            {
                var v = (i == 14 || i == 21) ? "W" : (i == 15 || i == 20) ? "B" : "";
                cells.Add("{\"type\":\"normal\",\"value\":\"" + v + "\",\"owner\":\"\",\"kado\":false}");
            }
            GameBoardModel.InitializeBoardsWithJSON("[{\"id\":\"0\",\"board\":[" + string.Join(",", cells) + "]}]");
            Func<string, int, IDeck> deck = (prefix, id) =>
            {
                var list = new System.Collections.Generic.List<IBattleCard>();
                for (var i = 0; i < 16; i++)
                {
                    list.Add(BattleCard.InitializeWithJSON(JSON.Parse("{\"card_id\":\"" + prefix + i + "\",\"card_uqid\":\"" + prefix + "u" + i +
                        "\",\"name\":\"" + prefix + i + "\",\"hp\":500,\"attack\":100,\"level\":1,\"max_level\":10,\"tribe\":\"g\"}")));
                }
                return new BattleDeck(id, prefix + "u0", list);
            };
            var gm = new GameMaster();
            gm.Initialize(deck("p", 1), deck("e", BattleDeck.ENEMY_DECK_ID), "0");

            const string line = "n07";
            BattleEnvironment.Destroy();
            BattleEnvironment.Instance.Initialize(UserManager.Instance.User.UserId, null);
            BattleEnvironment.Instance.RegisterBoardInfo(JSON.Parse("[{\"card\":[],\"board_id\":\"0\",\"stamp\":[{\"timing\":11,\"stamp_id\":\"" + line + "\",\"probability\":1}]}]"));
            try
            {
                var npc = NPCChatProxy.Initialize(true, gm);
                gm.TurnCount = 2;
                npc.CheckCondition(gm);
                Assert.Null(npc.FindAction(gm));
                gm.TurnCount = 4;
                npc.CheckCondition(gm);
                var said = npc.FindAction(gm);
                Assert.NotNull(said);
                Assert.True(said.Done);
                Assert.Equal(line, said.ChatActionType);
            }
            finally
            {
                NPCChatProxy.Instance.Dispose();
                BattleEnvironment.Destroy();
            }
        }

        /// <summary>
        /// Job 17: the stamp set as the host sends it to the guest at the start of a PvP battle
        /// (PvP.StartBattle -> BattleInfo message -> SetAvailableStamp) gives the stamps offered.
        /// </summary>
        [Fact]
        public void Job17_StampsOfTheBattleStartAreTheOnesOfferedInBattle()
        {
            Game.StartAtHome();
            var stampSet = JSON.Parse("{\"owner\":[{\"set_no\":1,\"stamp\":[{\"stamp_id\":\"s01\",\"behaviour\":\"none\"},{\"stamp_id\":\"s02\"}]}]," +
                "\"opponent\":[{\"set_no\":1,\"stamp\":[{\"stamp_id\":\"s02\"},{\"stamp_id\":\"s07\"}]}]}");
            BattleEnvironment.Destroy();
            BattleEnvironment.Instance.SetAvailableStamp(stampSet, false);
            var stamps = BattleEnvironment.Instance.StampProxy;
            Assert.Equal(new[] { "s02", "s07" }, stamps.OwnerStampList.ConvertAll(s => s.Id).ToArray());
            Assert.Equal(new[] { "s01", "s02", "s07" }, stamps.AvailableStampList.ConvertAll(s => s.Id).ToArray());
            Assert.Equal(new[] { 0, 1 }, stamps.GetStamp("S07").SetIndex);
            BattleEnvironment.Destroy();
        }
    }
}
