using System;
using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.AI;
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
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Views;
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

        /// <summary>The shown display objects of that type, on every stage.</summary>
        private static System.Collections.Generic.List<T> Shown<T>() where T : DisplayObject
        {
            var found = new System.Collections.Generic.List<T>();
            foreach (var stage in Stage.all) { Collect(stage, found); }
            return found;
        }

        private static void Collect<T>(DisplayObjectContainer container, System.Collections.Generic.List<T> found) where T : DisplayObject
        {
            if (!container.visible) { return; }
            for (int i = 0; i < container.numChildren; i++)
            {
                var child = container.getChildAt(i);
                if (!child.visible) { continue; }
                if (child is T) { found.Add((T)child); }
                else if (child is DisplayObjectContainer) { Collect((DisplayObjectContainer)child, found); }
            }
        }

        /// <summary>
        /// Job 15: a new device (the server's new member) starts the first play at its intro; each
        /// step's end is recorded and moves the player to the next, kept by the server
        /// (/member/getuserdata): the intro read to its end, the first-play battle played by taps
        /// to its win, the tribe test, the how-to battle with the deck the tribe's record gave
        /// played by taps to its clear (/battle/regist), the first gacha's draw (/gacha/vc), the
        /// name typed (/member/changename): completed, at home; then the deck list's tutorial,
        /// tapped through (/member/tutorialprogress). The old account is then used again, back at
        /// home.
        /// </summary>
        [Fact]
        public void Job15_ANewPlayerStartsAtTheIntroAndEachStepIsRecorded()
        {
            Game.StartAtHome();
            // The account in use (PlayerPrefs may hold another device's made by an earlier test).
            string uuid = UserManager.Instance.Session.UUID;
            string salt = UserManager.Instance.Session.Salt;
            ulong oldUser = UserManager.Instance.User.UserId;
            // The server's replies, in order: each carries the new player's first-play status.
            var replies = new System.Collections.Concurrent.ConcurrentQueue<System.Collections.Generic.KeyValuePair<string, JSONNode>>();
            Action<string, JSONNode> replied = (path, data) => replies.Enqueue(new System.Collections.Generic.KeyValuePair<string, JSONNode>(path, data));
            GameServer.Server.Replied += replied;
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
                // The guide's lines and the rings over the cells to take, as they come.
                var lines = new System.Collections.Generic.List<string>();
                var rings = new System.Collections.Generic.List<string>();
                var lastTurn = -1;
                var tries = 0;
                Assert.True(Game.RunUntil(() => {
                    game = UnityEngine.Object.FindObjectOfType<BattleMain>()?.GameMaster ?? game;
                    lines.AddRange(Shown<EvdeMex.App.ReversiD.Tutorial.Views.HowToMessage>().Select(m => m.name).Where(m => !lines.Contains(m)).ToList());
                    rings.AddRange(Shown<EvdeMex.App.ReversiD.Tutorial.Views.RingPointer>().Select(r => r.name).Where(r => !rings.Contains(r)).ToList());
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
                // The guide's lines came in the scenario's order, each ring over the cell of the move after its line.
                var guided = scenario.Childs.Where(m => m["guide"] != null).ToList();
                Assert.Equal(guided.SelectMany(m => m["guide"].Childs).Where(g => g["message"] != null).Select(g => g["message"].Value).ToArray(), lines.ToArray());
                Assert.Equal(guided.Where(m => m["guide"].Childs.Any(g => g["ring"] != null)).Select(m => "(" + move(m["turn"].AsInt + 1)["col"].AsInt + "," + move(m["turn"].AsInt + 1)["row"].AsInt + ")").ToArray(),
                    rings.Select(r => r.Substring(r.IndexOf('('))).ToArray());
                // Won once the enemy's HP ran out, its end recorded (/member/firstplaylog INTRO_BATTLE_END).
                Assert.Equal(BattleResult.CLEAR, game.Battle.Result);
                Assert.True(game.OpponentsDeck.CurrentHP <= 0);
                Assert.True(Game.RunUntil(() => FirstPlayHelper.Status == FirstPlayStatus.TRIBE_TEST, 60), "the battle's end was not recorded: " + FirstPlayHelper.Status);

                // The server keeps the step: the user's data gives it back.
                bool answered = false;
                UserManager.Instance.RetrieveUserData(error => answered = true, true);
                Assert.True(Game.RunUntil(() => answered, 15), "no user data");
                Assert.Equal(FirstPlayStatus.TRIBE_TEST, FirstPlayHelper.Status);

                // The tribe test (questions skipped), a tribe chosen (the dragon, whose cards cost most)
                // and confirmed: its end is recorded with the first deck the server gives, and the
                // how-to battle starts with that deck.
                foreach (var name in new[] { "start_btn", "skip_btn", "d717", "ok_btn", "是" })
                {
                    Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains(name) || Game.Shows(name), 60), "no " + name + ": " + string.Join(", ", Stage.VisibleNames()));
                    Game.Tap(name);
                }
                Assert.True(Game.RunUntil(() => FirstPlayHelper.Status == FirstPlayStatus.FIRST_BATTLE_START, 30), "the tribe test's end was not recorded: " + FirstPlayHelper.Status);
                Assert.True(Game.RunUntil(() => ApplicationSettings.GameMode == GameMode.HOW_TO_BATTLE && (game = UnityEngine.Object.FindObjectOfType<BattleMain>()?.GameMaster) != null && game.PlayersDeck != null, 60), "no how-to battle");
                var firstDeck = replies.Last(r => r.Key == "/member/firstplaylog" && r.Value["card"].Count > 0).Value["card"];
                Assert.Equal(firstDeck.Childs.Select(c => c["card_uqid"].Value).OrderBy(id => id).ToArray(), game.PlayersDeck.AllCards.Select(c => c.UqId).OrderBy(id => id).ToArray());
                // Its lesson set up (BattleScenario): the leader is the character chosen, the enemy's HP the lesson's.
                Assert.Equal("d717", game.PlayersDeck.Leader.Id);
                Assert.Equal(1000, game.OpponentsDeck.TotalHP);
                Assert.Empty(game.PlayersDeck.BackStage.AllEntries.Select(c => c.UqId).Intersect(game.PlayersDeck.RestCards.Select(c => c.UqId)));

                // The how-to battle played by taps: its first turns as its scenario says (the
                // backstage's first card on the scenario's cell), then as the game's AI would.
                var lessons = JSON.Parse(Resources.Load<TextAsset>("Jsons/senario").text)["tutorial"]["battle"];
                lastTurn = -1;
                tries = 0;
                Assert.True(Game.RunUntil(() => {
                    game = UnityEngine.Object.FindObjectOfType<BattleMain>()?.GameMaster ?? game;
                    if (BattleState.CurrentState is BattleEndState) { return true; }
                    if (Stage.VisibleNames().Contains("AlertButton_LIGHT_BROWN_2")) { Stage.Tap("AlertButton_LIGHT_BROWN_2"); Game.RunFor(0.5); return false; }
                    var turn = BattleState.CurrentState as PlayersTurnState;
                    if (turn == null || !turn.EnableInteraction || game.TurnCount == lastTurn) { return false; }
                    Assert.True(++tries <= 5, "five touches made no move at turn " + game.TurnCount);
                    var choice = new PlaceRsvCommand();
                    new LegacyAIWorker(game.Clone(), game.PlayersRegion, choice, false).DoWork();
                    var step = game.TurnCount < 6 ? lessons.Childs.FirstOrDefault(b => b["id"].AsInt == game.Battle.WaveID)?["scenario"].Childs.FirstOrDefault(m => m["turn"].AsInt == game.TurnCount) : null;
                    string uqid = step != null ? game.PlayersDeck.BackStage.Entries[0].UqId : choice.UqId;
                    int col = step != null ? step["col"].AsInt : choice.Col, row = step != null ? step["row"].AsInt : choice.Row;
                    TouchManager.Tap(PieceInteractionProxy.Instance.GetPieceInstance(uqid).gameObject);
                    Game.RunFor(0.2);
                    Input.SimulateTouch(Camera.main.WorldToScreenPoint(GameBoardView.Instance[col, row].transform.position), TouchPhase.Began);
                    Game.RunFor(0.5);
                    if (!turn.EnableInteraction) { lastTurn = game.TurnCount; tries = 0; }
                    return false;
                }, 300), "the how-to battle did not end at turn " + game.TurnCount);
                Assert.Equal(BattleResult.CLEAR, game.Battle.Result);
                Assert.True(Game.RunUntil(() => FirstPlayHelper.Status == FirstPlayStatus.GACHA, 60), "the how-to battle's clear was not recorded: " + FirstPlayHelper.Status);

                // Back on Main, the gacha tab draws the first card by itself (/gacha/vc, one card) and shows it.
                Assert.True(Game.RunUntil(() => FirstPlayHelper.Status == FirstPlayStatus.REGIST_USER_NAME && Stage.VisibleNames().Contains("FirstPlayGachaView"), 90), "the first gacha was not drawn: " + FirstPlayHelper.Status + "\n" + Game.Texts);
                var drawn = replies.Last(r => r.Key == "/gacha/vc").Value["card"];
                Assert.Equal(1, drawn.Count);
                Assert.True(Game.Shows(drawn[0]["name"].Value), "the drawn card is not shown: " + Game.Texts);
                Game.Tap("ok_btn");
                var detail = Shown<CardDetailView>().Last();
                Stage.Tap(Enumerable.Range(0, detail.Asset.numChildren).Select(i => detail.Asset.getChildAt(i)).First(c => string.IsNullOrEmpty(c.name) && c.hasEventListener(pumpkin.events.MouseEvent.MOUSE_DOWN)));

                // The name: typed, the terms agreed, confirmed; its registration completes the first play.
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("input_mc") && Stage.VisibleNames().Contains("check_btn"), 30), "no name input: " + string.Join(", ", Stage.VisibleNames()));
                const string typed = "新手玩家";
                Game.Tap("input_mc");
                var input = Shown<InputTextView>().Last();
                var keyboard = (TouchScreenKeyboard)typeof(InputTextView).GetField("mKeyboard", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(input);
                keyboard.text = typed;
                keyboard.active = false;
                Assert.True(Game.RunUntil(() => input.Text == typed, 5), "typed name not in the field");
                Game.Tap("check_btn");
                Game.Tap("ok_btn");
                Assert.True(Game.RunUntil(() => Game.Shows("是"), 10), "no confirmation: " + Game.Texts);
                Game.Tap("是");
                Assert.True(Game.RunUntil(() => FirstPlayHelper.Completed && Stage.VisibleNames().Contains("TAB_PVP_BATTLE") && Game.Shows(typed), 30), "not completed at home: " + FirstPlayHelper.Status + "\n" + Game.Texts);
                Assert.Equal(typed, replies.Last(r => r.Key == "/member/changename").Value["user_name"].Value);

                // The new player's tutorials come as it reaches them: the deck list's (leader, deck),
                // tapped through, its end recorded (/member/tutorialprogress) in the user's flags.
                Game.ClosePopupsUntil("VSCPUButton");
                Game.Tap("TAB_CARD_BOX");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("deck_btn"), 20), "no card box top:\n" + Game.Texts);
                Game.Tap("deck_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("hand_mc"), 20), "no deck tutorial: " + string.Join(", ", Stage.VisibleNames()));
                Assert.True(TutorialHelper.RequiredDeckLeader);
                for (int i = 0; i < 4 && Stage.VisibleNames().Contains("hand_mc"); i++) { Game.Tap("BlackRectangle"); }
                Assert.True(Game.RunUntil(() => !TutorialHelper.RequiredDeckLeader && !Stage.VisibleNames().Contains("hand_mc"), 20), "the deck tutorial's end was not recorded");
                Assert.Equal('1', replies.Last(r => r.Key == "/member/tutorialprogress").Value["tutorial_status"].Value[(int)TutorialStatusBit.DECK_LEADER - 1]);
                // The first deck, deck 1 as the list shows it, is within its cost: usable for a battle.
                var deckOf = typeof(DeckView).GetField("mDeck", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                var deck1 = Shown<DeckView>().Select(v => deckOf.GetValue(v) as CardDeckModel).First(d => d != null && d.No == 1);
                Assert.True(deck1.Usable(), string.Join(", ", deck1.GetIncompleteReasons()) + ": cost " + deck1.GetCostTotal() + " of " + deck1.GetMaxCost());

                // Each step, in order, recorded by the request that ended the one before.
                var steps = new System.Collections.Generic.List<string>();
                var last = FirstPlayStatus.INTRO;
                foreach (var reply in replies.Where(r => r.Value["firstplay_status"] != null && r.Value["firstplay_status"].AsInt > (int)FirstPlayStatus.INTRO))
                {
                    var status = (FirstPlayStatus)reply.Value["firstplay_status"].AsInt;
                    if (status > last) { steps.Add(status + " " + reply.Key); last = status; }
                }
                Assert.Equal(new[] { "INTRO_BATTLE /member/firstplaylog", "TRIBE_TEST /member/firstplaylog", "FIRST_BATTLE_START /member/firstplaylog",
                    "GACHA /battle/regist", "REGIST_USER_NAME /gacha/vc", "COMPLETED /member/changename" }, steps.ToArray());
            }
            finally
            {
                GameServer.Server.Replied -= replied;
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
        /// Job 17, a quest's NPC: the quest battle entered by taps takes its wave's stamps from the served
        /// enemy deck (/battle/enemydeck "stamp"), and the NPC speaks one of them in the battle played by taps.
        /// </summary>
        [Fact]
        public void Job17_TheQuestNPCSpeaksAStampOfItsServedEnemyDeck()
        {
            QuestBattleByTaps(() => NPCChatProxy.Instance.NPCChatHistory.Any(h => h.Done), (game, served) =>
            {
                var said = NPCChatProxy.Instance.NPCChatHistory.Where(h => h.Done).Select(h => h.ChatActionType).ToList();
                Assert.NotEmpty(said);
                Assert.All(said, line => Assert.Contains(line, served));
            });
        }

        /// <summary>
        /// Job 17, the computer's conditional line: in the quest battle played by taps, once the player's
        /// reversal count (read from the put's model) is over 4, the computer sends its served line for it (p05).
        /// </summary>
        [Fact]
        public void Job17_TheQuestComputerSendsItsReversalCountLineWhenTheCountHolds()
        {
            QuestBattleByTaps(() => NPCChatProxy.Instance.NPCChatHistory.Any(h => h.Done && h.ChatActionType == "p05"), (game, served) =>
            {
                Assert.Contains("p05", served);
                Assert.True(game.ReversalCountModel.SimpleCount > 4, "the battle ended with the reversal count at " + game.ReversalCountModel.SimpleCount);
                Assert.Contains("p05", NPCChatProxy.Instance.NPCChatHistory.Where(h => h.Done).Select(h => h.ChatActionType));
            });
        }

        /// <summary>
        /// The first quest entered by taps, its wave's stamps those of the served enemy deck; the player's moves put
        /// by taps until said() or the battle's end, then <paramref name="then"/> with the game and the served stamps.
        /// </summary>
        private static void QuestBattleByTaps(Func<bool> said, Action<GameMaster, System.Collections.Generic.List<string>> then)
        {
            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell", "QuestStageCell", "DeckSelectButton", "btn_mc");
            GameMaster game = null;
            Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && (game = UnityEngine.Object.FindObjectOfType<BattleMain>()?.GameMaster) != null, 30), "no battle:\n" + Game.Texts);
            try
            {
                var served = Game.ServerData("/battle/enemydeck")["enemy_decks"][0]["stamp"].Childs.Select(s => s["stamp_id"].Value).ToList();
                Assert.NotEmpty(served);
                Assert.Equal(served, BattleEnvironment.Instance.GetEnvByWaveId(game.Battle.WaveID).EnemyStampList.Select(s => s.StampID).ToList());
                int lastTurn = -1;
                Assert.True(Game.RunUntil(() => {
                    game = UnityEngine.Object.FindObjectOfType<BattleMain>()?.GameMaster ?? game;
                    if (said()) { return true; }
                    if (BattleState.CurrentState is BattleEndState) { return true; }
                    if (Stage.VisibleNames().Contains("AlertButton_LIGHT_BROWN_2")) { Stage.Tap("AlertButton_LIGHT_BROWN_2"); Game.RunFor(0.5); return false; }
                    var turn = BattleState.CurrentState as PlayersTurnState;
                    if (turn == null || !turn.EnableInteraction || game.TurnCount == lastTurn) { return false; }
                    var choice = Closest(game);
                    TouchManager.Tap(PieceInteractionProxy.Instance.GetPieceInstance(choice.UqId).gameObject);
                    Game.RunFor(0.2);
                    Input.SimulateTouch(Camera.main.WorldToScreenPoint(GameBoardView.Instance[choice.Col, choice.Row].transform.position), TouchPhase.Began);
                    Game.RunFor(0.5);
                    if (!turn.EnableInteraction) { lastTurn = game.TurnCount; }
                    return false;
                }, 600), "the battle went on with no NPC line at turn " + game.TurnCount);
                then(game, served);
            }
            finally
            {
                if (SceneManager.GetSceneByName("BattleMain").IsValid())
                {
                    BattleSnapShoot.DeleteQuestSnapShoot();
                    ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
                    Game.RunUntil(() => Stage.VisibleNames().Contains("TAB_PVP_BATTLE"), 30);
                }
                Game.Tap("TAB_PVP_BATTLE");
                Game.ClosePopupsUntil("VSCPUButton");
            }
        }

        /// <summary>
        /// The player's put (simulated on copies of the game, as the game's AI does) that takes the lead and, after
        /// the computer's answer (its AI's), leaves the player least behind: the lead changes hands each turn (the
        /// greedy AI's puts ended about a third of the battles with the reversal count at 2 to 4).
        /// </summary>
        private static PlaceRsvCommand Closest(GameMaster game)
        {
            var choice = new PlaceRsvCommand();
            var best = float.MaxValue;
            foreach (var card in game.PlayersDeck.BackStage.Entries.Where(c => c != null))
            {
                foreach (var cell in game.Board.PuttableCells(game.PlayersRegion))
                {
                    var copy = game.Clone();
                    copy.PutPiece(copy.PlayersRegion, copy.PlayersDeck.BackStage.GetCardByUqId(card.UqId), cell.Col, cell.Row, TraverseContext.AI_SIMULATION);
                    var reversed = copy.ReversalCountModel.SimpleCount > game.ReversalCountModel.SimpleCount;
                    var answer = new PlaceRsvCommand();
                    new LegacyAIWorker(copy.Clone(), copy.OpponentsRegion, answer, false).DoWork();
                    if (answer.UqId != null) { copy.PutPiece(copy.OpponentsRegion, copy.OpponentsDeck.BackStage.GetCardByUqId(answer.UqId), answer.Col, answer.Row, TraverseContext.AI_SIMULATION); }
                    var lead = (float)copy.PlayersDeck.CurrentHP / copy.PlayersDeck.TotalHP - (float)copy.OpponentsDeck.CurrentHP / copy.OpponentsDeck.TotalHP;
                    var gap = (reversed ? 0 : 10) + (lead < 0 ? -lead : 1 + lead);
                    if (gap < best) { best = gap; choice.Place(cell.Col, cell.Row, card.UqId); }
                }
            }
            return choice;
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
