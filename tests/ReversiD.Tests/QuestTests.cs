using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvdeMex.App.ReversiD.AI;
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Views;
using TouchScript;
using UnityEngine;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using UnityEngine.SceneManagement;
using Xunit;

namespace ReversiD.Tests
{
    /// <summary>
    /// Job 3, the player's side: home -> VS CPU (/battle/vscpu) -> quest (/battle/quest) -> the area
    /// -> its first stage -> the deck select (/deck/list) -> the helper select (/battle/helper) -> a
    /// helper -> /battle/deck, the Battle scene, /battle/enemydeck, /battle/start: the battle starts
    /// with the cards of the deck the screen showed and the helper chosen. The battle itself, played
    /// to its result, is BattleTests'; this test leaves it as the battle's end does and goes home.
    /// </summary>
    public class QuestTests
    {
        [Fact]
        public void QuestBattleStartsWithTheChosenDeckAndHelper()
        {
            Game.StartAtHome();
            // Popups left by login (login bonus, notices) are closed as a person would.
            Game.ClosePopupsUntil("VSCPUButton");
            try
            {
                Game.Tap("VSCPUButton");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("quest_btn"), 20), "no quest button on the VS CPU screen:\n" + Game.Texts);

                Game.Tap("quest_btn");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("QuestCell"), 20), "no quest list:\n" + Game.Texts);

                var stage = Game.ServerData("/battle/quest")["area"][0]["stage"][0];
                Game.Tap("QuestCell");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("QuestStageCell") && Game.Shows(stage["stage_name"].Value), 20), "no stage list:\n" + Game.Texts);

                // The deck the select screen shows, and its cost summed from its cards in the box.
                Game.Tap("QuestStageCell");
                var decks = Game.Ask("/deck/list")["data"]["deck"];
                var box = Game.Ask("/deck/list")["data"]["card_box"]["card"].Childs.ToDictionary(c => c["card_uqid"].Value);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("DeckSelectButton"), 20), "no usable deck to select:\n" + Game.Texts + "\n" + string.Join(", ", Stage.VisibleNames()));
                var deck = decks["list"].Childs.First(d => Game.Shows(d["name"].Value));
                var uqids = deck["card_uqid"].Childs.Select(u => u.Value).ToList();
                Assert.True(Game.Shows(uqids.Sum(u => box[u]["cost"].AsInt) + "/" + decks["deck_cost"].Value), Game.Texts);

                // The first helper of the first tab (god).
                Game.Tap("DeckSelectButton");
                var helper = Game.ServerData("/battle/helper")["helper_list"]["god"][0];
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("btn_mc") && Game.Shows(helper["user_name"].Value), 20), "no helper list:\n" + Game.Texts);
                Game.Tap("btn_mc");

                // The Battle scene, started by the server (/battle/start's number) with that deck and helper.
                var battleNo = Game.ServerData("/battle/start")["battle_no"].Value;
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestEntry.BattleNo == battleNo, 30), "the battle did not start:\n" + Game.Texts);
                Assert.Equal(uqids.OrderBy(u => u), QuestEntry.PlayersDeck.AllCards.Select(c => c.UqId).OrderBy(u => u));
                Assert.Equal(deck["leader_card_uqid"].Value, QuestEntry.PlayersDeck.Leader.UqId);
                Assert.Equal(helper["user_name"].Value, BattleEnvironment.Instance.PvEHelper.Name);
                Assert.Equal(helper["helper_card"]["card_id"].Value, BattleEnvironment.Instance.HelperCard.Id);
            }
            finally
            {
                GoHome();
            }
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 20), "not back home:\n" + string.Join(", ", Game.Names()));
        }

        /// <summary>
        /// Job 3's skills: the dragon tab's helper (/battle/helper) holds a dragon scale (DSCL); played by
        /// taps when it comes to the bench, its skill fires in 6B and its scales cover the player's HP bar.
        /// </summary>
        [Fact]
        public void TheDragonHelpersScaleCoversThePlayersHPBar()
        {
            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            try
            {
                Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell", "QuestStageCell", "DeckSelectButton", "tab_3_btn", "btn_mc");
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestBattleTests.CurrentGame() != null, 30), "no battle:\n" + Game.Texts);

                // Each turn the dragon scale card if it is on the bench, else the AI's move, touched as a finger does.
                GameMaster game = null;
                var played = false;
                var lastTurn = -1;
                Func<DisplayObject> scale = () => PlayerUI.Instance == null ? null : PlayerUI.Instance.Hpbar.getChildByName("dragonScale");
                Assert.True(Game.RunUntil(() => {
                    game = QuestBattleTests.CurrentGame() ?? game;
                    if (scale() != null && scale().visible) { return true; }
                    if (BattleState.CurrentState is BattleEndState) { return true; }
                    if (Stage.VisibleNames().Contains("AlertButton_LIGHT_BROWN_2")) { Stage.Tap("AlertButton_LIGHT_BROWN_2"); Game.RunFor(0.5); return false; }
                    var turn = BattleState.CurrentState as PlayersTurnState;
                    if (played || turn == null || !turn.EnableInteraction || game.TurnCount == lastTurn) { return false; }
                    var dragon = game.PlayersDeck.BackStage.AllEntries.FirstOrDefault(c => c != null && c.Skill_Primary != null && c.Skill_Primary.Type == SkillType.DRAGON_SCALE);
                    var choice = new PlaceRsvCommand();
                    new LegacyAIWorker(game.Clone(), game.PlayersRegion, choice, false).DoWork();
                    TouchManager.Tap(PieceInteractionProxy.Instance.GetPieceInstance(dragon == null ? choice.UqId : dragon.UqId).gameObject);
                    Game.RunFor(0.2);
                    Input.SimulateTouch(Camera.main.WorldToScreenPoint(GameBoardView.Instance[choice.Col, choice.Row].transform.position), TouchPhase.Began);
                    Game.RunFor(0.5);
                    if (!turn.EnableInteraction) { lastTurn = game.TurnCount; played = dragon != null; }
                    return false;
                }, 300), "neither a dragon scale nor the battle's end came");
                Assert.True(played, "the battle ended before the dragon scale card came to the bench");
                Assert.True(Game.RunUntil(() => scale() != null && scale().visible, 20), "no dragon scale on the player's HP bar");
                Assert.Equal(23, ((DisplayObjectContainer)scale()).numChildren);
                // The turn's presentations end (the player's next turn) before the battle is left.
                Game.RunUntil(() => BattleState.CurrentState is BattleEndState || (BattleState.CurrentState as PlayersTurnState)?.EnableInteraction == true, 60);
            }
            finally
            {
                GoHome();
            }
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 20), "not back home:\n" + string.Join(", ", Game.Names()));
        }

        /// <summary>
        /// Job 3's fire and heal cards: played by taps when one comes to the bench, where it flips two
        /// or more (its number grows on the board flip by flip), its skill (DMG_1, 30 a flip, at 5F;
        /// HL_1, 20 a flip, at 5J) shows its number, and the turn's total on the HP bar it hits is the
        /// HP lost or healed.
        /// </summary>
        [Fact]
        public void AFireCardsDamageAndAHealCardsHPShowTheirNumbersAndCountInTheTurnsTotals()
        {
            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            try
            {
                Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell", "QuestStageCell", "DeckSelectButton", "btn_mc");
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestBattleTests.CurrentGame() != null, 30), "no battle:\n" + Game.Texts);

                GameMaster game = null;
                var lastTurn = -1;
                var hpBefore = -1;
                // The texts that came on the screen since the card was placed (a total left from a turn before does not count).
                var seen = new HashSet<string>();
                var shown = new string[0];
                Action look = () => { var now = Game.Texts.Split('\n'); seen.UnionWith(now.Where(t => now.Count(n => n == t) > shown.Count(n => n == t))); shown = now; };
                // Each turn the bench's card of that skill at its cell of most flips, if two or more, else
                // the AI's move, touched as a finger does; gives that card's flips once its HP change came.
                Func<string, Func<int>, int> playSkillCard = (skillId, hp) => {
                    var flips = 0;
                    Assert.True(Game.RunUntil(() => {
                        game = QuestBattleTests.CurrentGame() ?? game;
                        look();
                        if (BattleState.CurrentState is BattleEndState) { return true; }
                        if (Stage.VisibleNames().Contains("AlertButton_LIGHT_BROWN_2")) { Stage.Tap("AlertButton_LIGHT_BROWN_2"); Game.RunFor(0.5); return false; }
                        var turn = BattleState.CurrentState as PlayersTurnState;
                        if (flips > 0 || turn == null || !turn.EnableInteraction || game.TurnCount == lastTurn) { return flips > 0 && hp() != hpBefore; }
                        var card = game.PlayersDeck.BackStage.AllEntries.FirstOrDefault(c => c != null && c.Skill_Primary != null && c.Skill_Primary.Id == skillId);
                        var best = game.Board.PuttableCells(game.PlayersRegion).OrderByDescending(c => game.Board.TestPuttingPiece(game.PlayersRegion, c.Col, c.Row).Flips.Count).FirstOrDefault();
                        var choice = new PlaceRsvCommand();
                        new LegacyAIWorker(game.Clone(), game.PlayersRegion, choice, false).DoWork();
                        var skillFlips = best == null ? 0 : game.Board.TestPuttingPiece(game.PlayersRegion, best.Col, best.Row).Flips.Count;
                        if (card == null || skillFlips < 2) { card = null; best = null; }
                        hpBefore = hp();
                        TouchManager.Tap(PieceInteractionProxy.Instance.GetPieceInstance(card == null ? choice.UqId : card.UqId).gameObject);
                        Game.RunFor(0.2);
                        Input.SimulateTouch(Camera.main.WorldToScreenPoint(GameBoardView.Instance[best?.Col ?? choice.Col, best?.Row ?? choice.Row].transform.position), TouchPhase.Began);
                        Game.RunFor(0.5);
                        if (!turn.EnableInteraction) { lastTurn = game.TurnCount; flips = card == null ? 0 : skillFlips; seen.Clear(); }
                        return false;
                    }, 300), "neither a " + skillId + " card's turn nor the battle's end came");
                    Assert.True(flips > 0, "the battle ended before a " + skillId + " card came to the bench");
                    return flips;
                };
                Action<string, string> shows = (number, total) => {
                    Assert.True(Game.RunUntil(() => { look(); return seen.Contains(total); }, 20), "the HP changed by " + total + " but the turn's total did not show it:\n" + Game.Texts);
                    Assert.True(seen.Contains(number), "the skill's number " + number + " was not shown");
                };

                var fireFlips = playSkillCard("DMG_1", () => game.OpponentsDeck.CurrentHP);
                shows("-" + 30 * fireFlips, "-" + (hpBefore - game.OpponentsDeck.CurrentHP));
                var healFlips = playSkillCard("HL_1", () => game.PlayersDeck.CurrentHP);
                shows((20 * healFlips).ToString(), "+" + (game.PlayersDeck.CurrentHP - hpBefore));
                Game.RunUntil(() => BattleState.CurrentState is BattleEndState || (BattleState.CurrentState as PlayersTurnState)?.EnableInteraction == true, 60);
            }
            finally
            {
                GoHome();
            }
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 20), "not back home:\n" + string.Join(", ", Game.Names()));
        }

        /// <summary>
        /// Jobs 4, 5: in a battle the player's `names` lists the board's cells and the bench's pieces
        /// (the 3D objects tap and touch reach), a move made by those names works, and after its damage
        /// number (a turn's total) they are still listed on the player's next turn.
        /// </summary>
        [Fact]
        public void NamesListsTheBoardsCellsAndTheBenchsPiecesAfterADamageNumber()
        {
            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            try
            {
                Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell", "QuestStageCell", "DeckSelectButton", "btn_mc");
                Assert.True(Game.RunUntil(() => (BattleState.CurrentState as PlayersTurnState)?.EnableInteraction == true, 60), "no player's turn:\n" + Game.Texts);
                var game = QuestBattleTests.CurrentGame();
                var turn = game.TurnCount;
                var choice = new PlaceRsvCommand();
                new LegacyAIWorker(game.Clone(), game.PlayersRegion, choice, false).DoWork();
                var piece = PieceInteractionProxy.Instance.GetPieceInstance(choice.UqId).gameObject.name;
                var cell = GameBoardView.Instance[choice.Col, choice.Row].gameObject.name;
                Assert.Contains(piece, Player.Program.Names());
                Assert.Contains(cell, Player.Program.Names());
                Player.Program.Run("touch " + piece);
                Game.RunFor(0.2);
                Player.Program.Run("tap " + cell);
                Assert.True(Game.RunUntil(() => Player.Program.Names().Any(n => n.StartsWith("TOTAL_")), 20), "no damage number after the move:\n" + Game.Texts);
                Assert.True(Game.RunUntil(() => (BattleState.CurrentState as PlayersTurnState)?.EnableInteraction == true && game.TurnCount > turn, 60), "no next turn:\n" + Game.Texts);
                var names = Player.Program.Names().ToList();
                Assert.Contains(cell, names);
                Assert.Contains("BackStagePiece0", names);
            }
            finally
            {
                GoHome();
            }
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 20), "not back home:\n" + string.Join(", ", Game.Names()));
        }

        /// <summary>
        /// The tower's current floor (the focused cell, 第1層): its deck_btn shows the tower deck and leads back; start_btn leads to the deck select, whose
        /// DeckSelectButton starts the floor's battle: the deck select lists the tower decks (deck/list's tower_deck).
        /// </summary>
        [Fact]
        public void TheTowersFloorBattleStartsFromItsDeckSelect()
        {
            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            try
            {
                Game.TapThrough("VSCPUButton", "EventCell");
                Assert.True(Game.RunUntil(() => Game.Names().Contains("focus_frame_top_mc"), 20), "no tower:\n" + Game.Texts);
                Game.RunFor(0.5);
                var names = Game.Names().ToList();
                Game.Tap(names[names.IndexOf("focus_frame_top_mc") + 1]);
                Assert.True(Game.RunUntil(() => Game.Shows("第1層") && Game.Names().Contains("start_btn"), 20), "no floor's detail:\n" + Game.Texts);
                // The floor's deck_btn shows the tower deck (its count), and its complete_btn leads back to the floor.
                Game.TapThrough("deck_btn", "DeckView");
                Assert.True(Game.RunUntil(() => Game.Names().Contains("DeckView") && Game.Shows("56/60"), 20), "no tower deck:\n" + Game.Texts);
                Game.ClosePopupsUntil("complete_btn");
                Game.Tap("complete_btn");
                Assert.True(Game.RunUntil(() => Game.Names().Contains("start_btn") && !Game.Names().Contains("DeckView"), 20), "not back on the floor:\n" + Game.Texts);
                Game.TapThrough("start_btn", "DeckSelectButton");
                // Tapped again while the deck select stays (a tap before its deck list is in does nothing), as TapThrough does.
                Assert.True(Game.RunUntil(() => { if (Game.RunUntil(() => Player.Program.Names().Contains("cell0(0,0)"), 5)) { return true; } if (Game.Names().Contains("DeckSelectButton")) { Game.Tap("DeckSelectButton"); } return false; }, 60), "no battle:\n" + Game.Texts);
            }
            finally
            {
                GoHome();
            }
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 20), "not back home:\n" + string.Join(", ", Game.Names()));
        }

        /// <summary>
        /// Job 3's give-up: the battle menu (menuHitArea) names the stage as the start screen does
        /// (AREA1 STAGE1 from the stage id "1-1"); its giveup shows the give-up screen, whose give up
        /// ends the quest (/battle/progress) and goes back to Main.
        /// </summary>
        [Fact]
        public void GivingUpFromTheBattleMenuEndsTheQuest()
        {
            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            try
            {
                Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell", "QuestStageCell", "DeckSelectButton", "btn_mc");
                Assert.True(Game.RunUntil(() => (BattleState.CurrentState as PlayersTurnState)?.EnableInteraction == true, 60), "no player's turn:\n" + Game.Texts);
                TouchManager.Tap(GameObject.Find("menuHitArea"));
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("giveup"), 10), "no battle menu:\n" + Game.Texts);
                Assert.True(Game.Shows("AREA1  STAGE1"), Game.Texts);
                Stage.Tap("giveup");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("btn_giveup"), 20), "no give-up screen:\n" + Game.Texts);
                Assert.True(Game.Shows("GIVE UP"), Game.Texts);
                Stage.Tap("btn_giveup");
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("Main").IsValid() && !SceneManager.GetSceneByName("BattleMain").IsValid(), 30), "the give-up did not end the battle:\n" + Game.Texts);
            }
            finally
            {
                GoHome();
            }
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 20), "not back home:\n" + string.Join(", ", Game.Names()));
        }

        /// <summary>
        /// Job 3's progress: the area's first stage (草原) cleared (its /battle/start and a /battle/regist clear, as
        /// the battle's end sends them) reads cleared on the stage list, and the next stage (洞窟, locked in the
        /// data file) opens: no lock on it, and a tap on it leads to the deck select; a restarted server keeps both.
        /// </summary>
        [Fact]
        public void ClearingAStageOpensTheNextStageOfItsArea()
        {
            Game.StartAtHome();
            Game.ClosePopupsUntil("VSCPUButton");
            var stages = Game.ServerData("/battle/quest")["area"][0]["stage"];
            try
            {
                Game.Ask("/battle/start", new SimpleJSON.JSONClass { { "stage_id", stages[0]["stage_id"].Value } });
                Game.Ask("/battle/regist", new SimpleJSON.JSONClass { { "result", "clear" } });
                // The quest list the game keeps a while asked anew, as after a battle.
                EvdeMex.App.ReversiD.Caches.APICacheTable.Unset(EvdeMex.App.ReversiD.Caches.QuestAPICache.KEY);
                Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell");
                Assert.True(Game.RunUntil(() => Game.Shows(stages[1]["stage_name"].Value) && Stage.VisibleNames().Contains("Icon_Cleared"), 20), "no cleared stage:\n" + Game.Texts);
                Assert.DoesNotContain("StageCellLock", Stage.VisibleNames());
                Game.Tap(stages[1]["stage_name"].Value);
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("DeckSelectButton"), 20), "the next stage leads to no deck select:\n" + Game.Texts);
                using (var again = GameServer.Server.Start(0, Game.DataDir, Game.StateDir))
                {
                    var kept = Game.Ask("/battle/quest", null, again.Url)["data"]["area"][0]["stage"];
                    Assert.Equal(new[] { "cleared", "new" }, new[] { kept[0]["flag"].Value, kept[1]["flag"].Value });
                }
            }
            finally
            {
                GoHome();
            }
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 20), "not back home:\n" + string.Join(", ", Game.Names()));
        }

        /// <summary>
        /// Job 3's reward: a quest cleared by taps pays its stage's own reward (its "reward" in battle/quest), which
        /// the result screen names and /battle/regist adds to the kept gold the header shows; a quest lost pays nothing,
        /// and its retry, paid with VC, plays the wave again. With too little VC, the retry's 購買 opens the purchase
        /// list, whose product shows the guest's refusal in the battle, and the list's close goes back to the LOSE view,
        /// VC unchanged. A paid retry quit before its first move and resumed keeps the computer's HP of the loss, its
        /// bench laid out once.
        /// </summary>
        [Fact]
        public void AQuestClearedPaysItsStagesRewardAndALostOneNothing()
        {
            // This run's copy of the server's data: 草原's reward 250 gold (the result file's is 100), and the enemy
            // deck's cards of HP 5 (the player's first put clears it), then of ATK 99999 (the computer's first put wins).
            var questFile = Path.Combine(Game.DataDir, "battle/quest.txt");
            var deckFile = Path.Combine(Game.DataDir, "battle/enemydeck.txt");
            var quest = File.ReadAllText(questFile);
            var decks = File.ReadAllText(deckFile);
            var q = SimpleJSON.JSON.Parse(quest);
            q["data"]["area"][0]["stage"][0]["reward"]["amount"].AsInt = 250;
            File.WriteAllText(questFile, q.ToString());
            Action<string, int> cards = (key, value) => {
                var d = SimpleJSON.JSON.Parse(decks);
                foreach (SimpleJSON.JSONNode card in d["data"]["enemy_decks"][0]["card"].Childs) { card[key].AsInt = value; }
                File.WriteAllText(deckFile, d.ToString());
            };
            Func<int> gold = () => Game.Ask("/member/getuserdata")["data"]["gold"].AsInt;
            // What a restart clears: the retry's opponent HP, the resume question's choice made before (ConfirmRecoveryBattle's).
            Action restart = () => {
                QuestState.OpponentHP = 0;
                foreach (var field in new[] { "_determined", "_reconfirm" }) { typeof(ConfirmRecoveryBattle).GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false); }
            };
            // The server's kept VC set (as if spent elsewhere), and the game's user data read again.
            int? vcHad = null;
            Action<int> setVC = n => {
                var server = typeof(GameServer.Server);
                var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                lock (server.GetField("mUsers", flags).GetValue(Game.Server)) { ((Dictionary<string, double>)server.GetField("mWallets", flags).GetValue(Game.Server))[UserManager.Instance.User.UserId + " vc"] = n; }
                var read = false;
                UserManager.Instance.RetrieveUserData(error => read = true, true);
                Assert.True(Game.RunUntil(() => read, 15), "no user data");
            };
            // 草原 entered and played by taps (the game's AI's puts) to its result screen (its texts), left by that button to Main.
            Func<string, string> play = button => {
                Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell", "QuestStageCell", "DeckSelectButton", "btn_mc");
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestBattleTests.CurrentGame() != null, 30), "no battle:\n" + Game.Texts);
                var lastTurn = -1;
                var retried = button != "btn_giveup";
                Assert.True(Game.RunUntil(() => {
                    var game = QuestBattleTests.CurrentGame();
                    if (!retried && Stage.VisibleNames().Contains("btn_retry"))
                    {
                        // The lost quest's retry: the continue item's confirm (its price, the VC held), whose 是 pays 5 VC and plays the wave again.
                        var vc = Game.Ask("/member/getuserdata")["data"]["vc"].AsInt;
                        var hp = game.OpponentsDeck.CurrentHP;
                        Assert.InRange(hp, 1, game.OpponentsDeck.TotalHP - 1);
                        Action confirm = () => {
                            Assert.True(Game.RunUntil(() => { Stage.Tap("btn_retry"); Game.RunFor(1); return Game.Shows("確定使用5個星石再次挑戰嗎？"); }, 20), "no continue confirm:\n" + Game.Texts);
                            Assert.Contains("(目前持有數：" + UserManager.Instance.User.VC + "個)", Game.Texts);
                            Game.Tap("AlertButton_DARK_BROWN_2");
                        };
                        // With no VC: 購買 opens the purchase list, whose product shows the guest's refusal; 取消, the list's close: the LOSE view.
                        vcHad = vc;
                        setVC(0);
                        confirm();
                        Assert.True(Game.RunUntil(() => Game.Shows("不足5個星石。\n要前往購買嗎？"), 10), "no short VC:\n" + Game.Texts);
                        Game.Tap("購買");
                        Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("purchase_btn"), 10), "no purchase list:\n" + Game.Texts);
                        Game.Tap("purchase_btn");
                        Assert.True(Game.RunUntil(() => Game.Shows("遊客需要綁定才能購買\n是否立即綁定？"), 10), "no guest's refusal:\n" + Game.Texts);
                        Game.Tap("取消");
                        Game.Tap("close_btn");
                        Assert.True(Game.RunUntil(() => !Stage.VisibleNames().Contains("purchase_btn") && !Game.Shows("是否立即綁定") && Stage.VisibleNames().Contains("btn_retry"), 10), "not back on the LOSE view:\n" + Game.Texts);
                        Assert.Equal(0, Game.Ask("/member/getuserdata")["data"]["vc"].AsInt);
                        setVC(vc);
                        vcHad = null;
                        confirm();
                        Assert.True(Game.RunUntil(() => Game.Shows("再次進行對戰。"), 10), "no retry:\n" + Game.Texts);
                        Game.Tap("AlertButton_LIGHT_BROWN_2");
                        Assert.Equal(vc - 5, Game.Ask("/member/getuserdata")["data"]["vc"].AsInt);
                        Assert.True(Game.RunUntil(() => !Stage.VisibleNames().Contains(button), 20), "the result screen stays:\n" + Game.Texts);
                        // Quit before the retried wave's first move (its snapshot kept, the statics cleared), then resumed.
                        Assert.True(Game.RunUntil(() => (BattleState.CurrentState as PlayersTurnState)?.EnableInteraction == true, 60), "no retried wave:\n" + Game.Texts);
                        var left = BattleState.CurrentState;
                        restart();
                        LeaveToTheResumeQuestion();
                        Game.Tap("是");
                        Assert.True(Game.RunUntil(() => BattleState.CurrentState != left && (BattleState.CurrentState as PlayersTurnState)?.EnableInteraction == true, 60), "no resumed retry:\n" + Game.Texts);
                        // The computer's HP is the one it had when the quest was lost (not full).
                        Assert.Equal(hp, QuestBattleTests.CurrentGame().OpponentsDeck.CurrentHP);
                        // Its bench laid out once (its first draw's four pieces).
                        Assert.Equal(4, ((PlayerUI)PlayerUI.Instance).BackStagePieces.Count);
                        retried = true;
                        lastTurn = -1;
                    }
                    if (Stage.VisibleNames().Contains(button)) { return true; }
                    var turn = BattleState.CurrentState as PlayersTurnState;
                    if (game == null || turn == null || !turn.EnableInteraction || game.TurnCount == lastTurn) { return false; }
                    var choice = new PlaceRsvCommand();
                    new LegacyAIWorker(game.Clone(), game.PlayersRegion, choice, false).DoWork();
                    TouchManager.Tap(PieceInteractionProxy.Instance.GetPieceInstance(choice.UqId).gameObject);
                    Game.RunFor(0.2);
                    Input.SimulateTouch(Camera.main.WorldToScreenPoint(GameBoardView.Instance[choice.Col, choice.Row].transform.position), TouchPhase.Began);
                    Game.RunFor(0.5);
                    if (!turn.EnableInteraction) { lastTurn = game.TurnCount; }
                    return false;
                }, 180), "no result screen:\n" + Game.Texts);
                var shown = Game.Texts;
                Assert.True(Game.RunUntil(() => {
                    Stage.Tap(button);
                    Game.RunFor(1);
                    return SceneManager.GetSceneByName("Main").IsValid() && !SceneManager.GetSceneByName("BattleMain").IsValid();
                }, 60), "not back on Main:\n" + Game.Texts);
                return shown;
            };
            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            try
            {
                var before = gold();
                cards("hp", 5);
                var shown = play("btn_top");
                Assert.Contains("STAGE CLEAR", shown);
                Assert.Contains("250金幣", shown);
                Assert.Equal(before + 250, gold());
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("TAB_PVP_BATTLE") && Game.Shows((before + 250).ToString()), 20), "the header's gold is not the kept one:\n" + Game.Texts);
                GoHome();
                Game.ClosePopupsUntil("VSCPUButton");
                cards("attack", 99999);
                shown = play("btn_giveup");
                Assert.Contains("LOSE", shown);
                Assert.DoesNotContain("金幣", shown);
                Assert.Equal(before + 250, gold());
            }
            finally
            {
                File.WriteAllText(questFile, quest);
                File.WriteAllText(deckFile, decks);
                if (vcHad != null) { setVC(vcHad.Value); }
                BattleSnapShoot.DeleteQuestSnapShoot();
                restart();
                EvdeMex.App.ReversiD.Caches.APICacheTable.Unset(EvdeMex.App.ReversiD.Caches.QuestAPICache.KEY);
                GoHome();
            }
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 20), "not back home:\n" + string.Join(", ", Game.Names()));
        }

        /// <summary>
        /// Job 3's interrupted quest: a quest left after a move (its snapshot kept, as when the player quits
        /// mid-battle), a tap on a stage shows 由於存在前次中斷對戰, whose OK leads to the battle scene's
        /// question 是否繼續對戰; its 否 and the drop's 放棄 end it.
        /// </summary>
        [Fact]
        public void AnInterruptedQuestsAlertLeadsToTheResumeQuestion()
        {
            Game.StartAtHome();
            BattleSnapShoot.DeleteQuestSnapShoot();
            Game.ClosePopupsUntil("VSCPUButton");
            try
            {
                Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell", "QuestStageCell", "DeckSelectButton", "btn_mc");
                Assert.True(Game.RunUntil(() => (BattleState.CurrentState as PlayersTurnState)?.EnableInteraction == true, 60), "no player's turn:\n" + Game.Texts);
                var game = QuestBattleTests.CurrentGame();
                var turn = game.TurnCount;
                var choice = new PlaceRsvCommand();
                new LegacyAIWorker(game.Clone(), game.PlayersRegion, choice, false).DoWork();
                Player.Program.Run("touch " + PieceInteractionProxy.Instance.GetPieceInstance(choice.UqId).gameObject.name);
                Game.RunFor(0.2);
                Player.Program.Run("tap " + GameBoardView.Instance[choice.Col, choice.Row].gameObject.name);
                Assert.True(Game.RunUntil(() => (BattleState.CurrentState as PlayersTurnState)?.EnableInteraction == true && game.TurnCount > turn, 60), "no next turn:\n" + Game.Texts);
                Game.RunFor(1);
                Assert.True(BattleRecovery.IsRequiredRecoveryQuest, "no snapshot of the quest");

                // Left with its snapshot, as a quit leaves it.
                LeaveToTheResumeQuestion();
                Game.Tap("否");
                Assert.True(Game.RunUntil(() => Game.Shows("是否確定放棄對戰"), 20), "no drop's confirmation:\n" + Game.Texts);
                Game.Tap("放棄");
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("Main").IsValid() && !SceneManager.GetSceneByName("BattleMain").IsValid(), 30), "the drop did not end the battle:\n" + Game.Texts);
                Assert.False(BattleRecovery.IsRequiredRecoveryQuest);
            }
            finally
            {
                BattleSnapShoot.DeleteQuestSnapShoot();
                GoHome();
            }
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 20), "not back home:\n" + string.Join(", ", Game.Names()));
        }

        /// <summary>
        /// Leaves the battle with its snapshot, as a quit leaves it, and taps the quest's stage again: the interrupted
        /// battle's alert, whose OK leads to the resume question.
        /// </summary>
        private static void LeaveToTheResumeQuestion()
        {
            ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 30), "no home:\n" + Game.Texts);
            Game.TapThrough("VSCPUButton", "quest_btn", "QuestCell", "QuestStageCell");
            Assert.True(Game.RunUntil(() => Game.Shows("由於存在前次中斷對戰"), 20), "no interrupted battle's alert:\n" + Game.Texts);
            Game.Tap("AlertButton_LIGHT_BROWN_2");
            Assert.True(Game.RunUntil(() => Game.Shows("是否繼續對戰"), 60), "no resume question:\n" + Game.Texts);
        }

        /// <summary>
        /// Leaves the battle as its end does (without a snapshot left to resume), then the home tab.
        /// </summary>
        private static void GoHome()
        {
            if (SceneManager.GetSceneByName("BattleMain").IsValid())
            {
                BattleSnapShoot.DeleteQuestSnapShoot();
                ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
            }
            Game.RunUntil(() => Stage.VisibleNames().Contains("TAB_PVP_BATTLE"), 30);
            Stage.Tap("TAB_PVP_BATTLE");
            Game.RunFor(0.5);
        }
    }
}
