using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace ReversiD.Tests
{
    // Job 4's friend battle between two devices: this game's player and a second `player` process on
    // the same server stand-in become friends by the friend screens (search by player id, apply, the
    // other agrees; the practice battle's search by player id lists it, and in the first test refuses an
    // id no user has), then
    // this player invites the friend from the friend battle list and the friend accepts; both enter the
    // same battle. Then the friend may quit the battle: this side's battle ends
    // once the play server tells its room closed, and the friend started again is led down the branch
    // of /pvpbattle/check's answer (with no move made, this side too sees the no-game result once, then
    // plays on); after a move, this side started again gets the battle decided by the friend's
    // registered result.
    public class FriendBattleTests
    {
        [Fact]
        public void FriendMadeByTheFriendScreensIsInvitedFromTheFriendBattleListAndBothEnterOneBattle()
        {
            FriendBattle(null);
        }

        [Fact]
        public void AFriendWhoQuitsTheBattleEndsItHereAndStartingAgainIsLedByTheServersAnswer()
        {
            FriendBattle((devices, requests, replies) =>
            {
                // The friend quits: the play server tells this side its rival is offline, then its room closed.
                var dataDir = devices[0].DataDir;
                devices[0].Dispose();
                Assert.True(Game.RunUntil(() => Game.Shows("相手が離脱したためバトルを継続できませんでした。"), 120), "the battle goes on:\n" + Game.Texts);
                // Started again on its data, the friend is the same user: its battle, left by both before a move, is no game.
                var again = new OtherDevice(true, dataDir);
                devices.Add(again);
                again.LogIn(90);
                Assert.Equal("noplayer_nogame", Reply(replies, "/pvpbattle/check", r => r["result"].Value != "unsettled")["result"].Value);
                // By taps it is led to that battle's result: the friend battle's check finds it waiting, its view the no game.
                foreach (var name in new[] { "VSPlayerButton", "practice_btn", "friend_btn", "AlertButton_DARK_BROWN_1" })
                {
                    again.Tap(name);
                }
                Assert.True(again.Wait(() => again.Shows("resultView"), 60), "no result on the friend's device:\n" + again.Log);
                Assert.True(again.Wait(() => {
                    if (again.Shows("btn_top")) { again.Send("tap btn_top"); again.Forget(); }
                    return again.Shows("VSPlayerButton");
                }, 60), "the friend's device is not home:\n" + string.Join("\n", again.All.Where(l => l.Contains("Exception") || l.Contains("at "))));

                // This side, which stayed, closes its notice: its home leads once to the no-game result, then it is
                // home with its PvP battles open (the friend battle list, not the restriction's alert).
                Game.Tap("AlertButton_LIGHT_BROWN_2");
                Assert.True(Game.RunUntil(() => Game.Names().Contains("AIBattleEnd"), 60), "no result waiting here:\n" + Game.Texts);
                Game.Tap("AIBattleEnd");
                Assert.True(Game.RunUntil(() => Game.Names().Contains("btn_top"), 60), "no result here:\n" + Game.Texts);
                Game.Tap("btn_top");
                Assert.True(Game.RunUntil(() => Game.Names().Contains("VSPlayerButton"), 60), "not home:\n" + Game.Texts);
                int asked;
                lock (replies) { asked = replies.Count; }
                Game.RunFor(5);
                Assert.DoesNotContain("AIBattleEnd", Game.Names());
                Game.TapThrough("VSPlayerButton", "practice_btn", "friend_btn");
                Assert.True(Game.RunUntil(() => { lock (replies) { return replies.Skip(asked).Any(r => r.Item1 == "/pvpbattle/friend"); } }, 20), "no friend battle list:\n" + Game.Texts);
                Assert.False(Game.Shows("由於在前次對戰中離開"), Game.Texts);
            });
        }

        [Fact]
        public void AFriendWhoQuitsAfterAMoveIsPenalizedWhenItStartsAgainAndThisSideStartedAgainGetsTheDecidedResult()
        {
            FriendBattle((devices, requests, replies) =>
            {
                // A move made (the side whose turn it is puts a piece, by taps), then the friend quits.
                MakeAMove(devices[0]);
                devices[0].Wait(() => false, 3);
                var dataDir = devices[0].DataDir;
                devices[0].Dispose();
                Assert.True(Game.RunUntil(() => Game.Shows("相手が離脱したためバトルを継続できませんでした。"), 120), "the battle goes on:\n" + Game.Texts);
                // Started again, the friend, who left first, finds no player left in its battle: the battle is its
                // to play out (by the AI), and until that is done its PvP battles are refused for the battle's time.
                var again = new OtherDevice(true, dataDir);
                devices.Add(again);
                again.LogIn(90);
                Assert.Equal("noplayer_penalty", Reply(replies, "/pvpbattle/check", r => r["result"].Value != "unsettled")["result"].Value);
                // Its home shows the penalty view, counting down the minutes and seconds left of the battle's 15 minutes.
                var end = Reply(replies, "/pvpbattle/check", r => r["result"].Value == "noplayer_penalty")["start_time"].AsDouble + 900000;
                Func<int> shown = () => { var t = again.All.Where(l => !l.StartsWith("E ")).Reverse().SkipWhile(l => l != "----------------").Skip(1).Take(2).Select(int.Parse).ToArray(); return t[1] * 60 + t[0]; };
                Assert.True(again.Wait(() => again.Shows("AIBattle"), 60), "no penalty view:\n" + again.Log);
                again.Wait(() => false, 2);
                var left = shown();
                Assert.InRange(left, (end - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) / 1000 - 10, (end - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) / 1000 + 10);
                again.Wait(() => false, 3);
                Assert.InRange(shown(), 0, left - 1);
                // By taps, once its battle is dealt with: its friend battle is refused while the penalty lasts.
                again.Wait(() => false, 10);
                foreach (var name in new[] { "VSPlayerButton", "practice_btn", "friend_btn" })
                {
                    again.Tap(name);
                }
                Assert.True(again.Wait(() => again.All.Any(l => l.Contains("由於在前次對戰中離開")), 30), "no penalty shown:\n" + again.Log);
                JSONNode friends = null;
                Assert.True(again.Wait(() => { lock (requests) { friends = requests.LastOrDefault(r => r.Item1 == "/pvpbattle/regist")?.Item2; } return friends != null; }, 20), "the friend's battle not played out:\n" + string.Join("\n", again.All.Where(l => l.StartsWith("E "))));

                // This game started again (the menu's title item, and a new process's battle status): the
                // friend's result registered, its battle is decided; its own result, the other side's, is
                // registered and its home leads to the battle's result.
                int asked;
                lock (requests) { asked = requests.Count; }
                UserManager.Instance.InitWithSession(new ImmutableSessionModel());
                BattleTransition.Instance.ResetStatus();
                ApplicationMain.Instance.StartCoroutine(ApplicationMain.Instance.Restart(TabContent.UNKNOWN, false));
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName(ApplicationMain.TITLE_SCENE).IsValid() && Stage.VisibleNames().Contains("start_btn"), 30), "no title:\n" + Game.Texts);
                Game.Tap("start_btn");
                var decided = Reply(replies, "/pvpbattle/check", r => r["result"].Value.EndsWith("_win"))["result"].Value;
                Assert.Equal(friends["result"].Value == "win" ? "opponent_win" : "owner_win", decided);
                JSONNode mine = null;
                Assert.True(Game.RunUntil(() => { lock (requests) { mine = requests.Skip(asked).FirstOrDefault(r => r.Item1 == "/pvpbattle/regist")?.Item2; } return mine != null; }, 20), "no result registered here");
                Assert.Equal(decided == "owner_win" ? "win" : "lose", mine["result"].Value);
                Game.ClosePopupsUntil("AIBattleEnd");
                Game.Tap("AIBattleEnd");
                Assert.True(Game.RunUntil(() => Game.Names().Contains("resultView"), 60), "no result:\n" + Game.Texts);
                Assert.True(Game.Shows("對戰結果"), Game.Texts);
                Game.RunUntil(() => { var tap = new[] { "btn_top", "resultView" }.FirstOrDefault(Game.Names().Contains); if (tap != null) { Stage.Tap(tap); Game.RunFor(1); } return Game.Names().Contains("VSCPUButton"); }, 60);
            });
        }

        /// <summary>
        /// A battle status poll whose callback starts another poll asked afresh: with a PvP battle number
        /// on record (as a battle's start leaves it), each check asks the server (/pvpbattle/penaltycheck,
        /// nothing unfinished: normal), and the second poll runs on to its own callback.
        /// </summary>
        [Fact]
        public void ABattleStatusPollStartedByAPollsCallbackRunsToItsOwnCallback()
        {
            Game.StartAtHome();
            var no = UserManager.Instance.User.PvPBattleNo;
            var second = TransitionStatus.UNKNOWN;
            try
            {
                UserManager.Instance.ChangePvPBattleNo("1");
                BattleTransition.Instance.ResetStatus();
                BattleStatusHelper.StartPollingUntilNewStatus(first => {
                    BattleTransition.Instance.ResetStatus();
                    BattleStatusHelper.StartPollingUntilNewStatus(status => second = status);
                });
                Assert.True(Game.RunUntil(() => second != TransitionStatus.UNKNOWN, 20), "the second poll stopped");
                Assert.Equal(TransitionStatus.NORMAL, second);
            }
            finally
            {
                UserManager.Instance.ChangePvPBattleNo(no);
                BattleTransition.Instance.ResetStatus();
            }
        }

        /// <summary>
        /// The side whose turn it is puts the piece the game's AI would choose: this side by touching its
        /// bench card and the cell, the other device by the same touches sent to it.
        /// </summary>
        private static void MakeAMove(OtherDevice other)
        {
            GameMaster game = null;
            int tries = 0;
            DateTime sent = DateTime.MinValue;
            Assert.True(other.Wait(() => {
                game = QuestBattleTests.CurrentGame() ?? game;
                if (game == null) { return false; }
                if (game.TurnCount > 1) { return true; }
                var mine = BattleState.CurrentState as PlayersTurnState;
                if (mine != null && mine.EnableInteraction)
                {
                    var choice = PvPJobsTests.Choose(game, game.PlayersRegion);
                    TouchScript.TouchManager.Tap(PieceInteractionProxy.Instance.GetPieceInstance(choice.UqId).gameObject);
                    Game.RunFor(0.2);
                    Input.SimulateTouch(Camera.main.WorldToScreenPoint(GameBoardView.Instance[choice.Col, choice.Row].transform.position), TouchPhase.Began);
                    Game.RunFor(0.5);
                }
                else if (BattleState.CurrentState is OpponentsTurnState && PvPJobsTests.WaitsForTheOpponentsMove() && (DateTime.UtcNow - sent).TotalSeconds > 2)
                {
                    var choice = PvPJobsTests.Choose(game, game.OpponentsRegion);
                    other.Send("touch BackStagePiece" + PvPJobsTests.OpponentsSlot(choice.UqId, tries++));
                    other.Send("wait 0.2");
                    other.Send("tap " + GameBoardView.Instance[choice.Col, choice.Row].gameObject.name);
                    other.Forget();
                    sent = DateTime.UtcNow;
                }
                return false;
            }, 90), "no move:\n" + Game.Texts);
        }

        /// <summary>
        /// The friend battle between this player and another device, to both in the battle; then
        /// <paramref name="then"/> with the devices (the other first; a device it starts is added),
        /// the requests and the replies.
        /// </summary>
        private static void FriendBattle(Action<List<OtherDevice>, List<Tuple<string, JSONNode>>, List<Tuple<string, JSONNode>>> then)
        {
            Game.StartAtHome();
            var me = UserManager.Instance.Session.UserId.ToString();
            var requests = new List<Tuple<string, JSONNode>>();
            var replies = new List<Tuple<string, JSONNode>>();
            Action<string, JSONNode> asked = (path, data) => { lock (requests) { requests.Add(Tuple.Create(path, data)); } };
            Action<string, JSONNode> answered = (path, data) => { lock (replies) { replies.Add(Tuple.Create(path, data)); } };
            GameServer.Server.Requested += asked;
            GameServer.Server.Replied += answered;
            var other = new OtherDevice(true);
            var devices = new List<OtherDevice> { other };
            string friend = null;
            string battle = null;
            var had = Game.Ask("/pvpbattle/friend")["data"]["opponent"].Childs.Select(o => o["user_id"].Value).ToList();
            try
            {
                // The other device logs in; its player id is the one its user data gives it.
                other.LogIn(60);
                var user = Reply(replies, "/member/getuserdata", r => r["user_id"].Value != me);
                friend = user["user_id"].Value;
                var playerId = user["user_uqid"].Value;
                Assert.Equal(InputUserIdView.VALID_USER_ID_COUNT, playerId.Length);

                // This player searches it by its player id and applies.
                Game.ClosePopupsUntil("VSCPUButton");
                WaitAndTap("TAB_MENU");
                Player.Program.Run("scroll 400");
                WaitAndTap("MenuCellLabel_FriendApply");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("input_mc"), 15), "no friend search:\n" + Game.Texts);
                Assert.True(Stage.Tap("input_mc") != null);
                Game.RunFor(0.5);
                var keyboard = TouchScreenKeyboard.Shown;
                Assert.True(keyboard != null && keyboard.active, "no keyboard opened by the player id field");
                keyboard.text = playerId;
                keyboard.status = TouchScreenKeyboard.Status.Done;
                keyboard.active = false;
                WaitAndTap("search_btn");
                WaitAndTap("apply_btn");
                WaitAndTap("AlertButton_LIGHT_BROWN_2"); // 已送出戰友申請。
                Assert.Equal(playerId, Request(requests, "/friend/apply", r => true)["user_uqid"].Value);
                WaitAndTap("back_btn");
                WaitAndTap("TAB_PVP_BATTLE");

                // The other device agrees to the request in its menu's friend requests.
                other.Tap("TAB_MENU");
                other.Send("scroll 400");
                other.Tap("MenuCellLabel_FriendRequests");
                other.Tap("yes_btn");
                Assert.Equal(me, Reply(replies, "/friend/agree", r => true)["user_id"].Value);
                other.Tap("AlertButton_LIGHT_BROWN_2"); // 與...成為戰友了。
                // It goes back to its home, having opened none of its PvP screens.
                other.Tap("TAB_PVP_BATTLE");
                Assert.True(other.Wait(() => other.Shows("VSPlayerButton"), 30), "the other device is not home:\n" + other.Log);

                // This player's friend battle list holds the friend made after those it had; its row invites it.
                if (!Game.RunUntil(() => Game.Names().Contains("VSPlayerButton"), 5)) { WaitAndTap("TAB_PVP_BATTLE"); }
                WaitAndTap("VSPlayerButton");
                WaitAndTap("practice_btn");
                // The practice battle's search by player id: the friend's id lists the friend; in the first test
                // (no then) an id no user has first gets the game's alert and lists no one.
                foreach (var id in then == null ? new[] { "999999999999", playerId } : new[] { playerId })
                {
                    WaitAndTap("playerId_btn");
                    Game.Tap("input_mc");
                    Assert.True(TouchScreenKeyboard.Shown.active, "no keyboard opened by the player id field");
                    TouchScreenKeyboard.Shown.text = id;
                    TouchScreenKeyboard.Shown.status = TouchScreenKeyboard.Status.Done;
                    TouchScreenKeyboard.Shown.active = false;
                    Game.RunFor(0.5);
                    WaitAndTap("search_btn");
                    Assert.True(Game.RunUntil(() => Game.Names().Contains("OpponentInviteCell") || Game.Names().Contains("AlertButton_LIGHT_BROWN_2"), 20), "no search:\n" + Game.Texts);
                    Assert.True(Game.Names().Contains("OpponentInviteCell") == (id == playerId), id + ":\n" + Game.Texts + "\n" + string.Join(", ", Game.Names()));
                    if (id != playerId)
                    {
                        Assert.True(Game.Shows(APIStatusInfoTable.GetMessage(APIStatus.ERRORS_UQID_INVALID)), Game.Texts);
                        WaitAndTap("AlertButton_LIGHT_BROWN_2");
                    }
                    else { Assert.Equal(friend, Reply(replies, "/pvpbattle/opponent", r => true)["user_id"].Value); }
                    WaitAndTap("cancel_btn");
                }
                WaitAndTap("friend_btn");
                var listed = Reply(replies, "/pvpbattle/friend", r => r["opponent"].Childs.Any(o => o["user_id"].Value == friend));
                Assert.Equal(had.Concat(new[] { friend }), listed["opponent"].Childs.Select(o => o["user_id"].Value));
                // From the invitation on, this game's frames run in real time as the other device's do
                // (OtherDevice paced): each side's countdown (the invitation's 30 s here, 15 s there,
                // the 40 s for the other's deck) counts alike; unpaced, this side's 30 s would pass in
                // ~2 real seconds and a slow answer there would come after the invitation was dropped.
                WaitAndTap(had.Count == 0 ? "btn" : "btn " + (had.Count + 1), other);
                other.Tap("yes_btn", 30);
                WaitAndTap("complete_btn", other);
                other.Tap("complete_btn", 30);

                // Both in the battle: this host starts it against the friend, the friend checks the same battle.
                Assert.True(other.Wait(() => SceneManager.GetSceneByName("BattleMain").IsValid(), 60), "no battle here:\n" + Game.Texts);
                Assert.True(other.Wait(() => other.Shows("enemyUI"), 60), "no battle on the other device:\n" + other.Log);
                var start = Request(requests, "/pvpbattle/start", r => true);
                Assert.Equal("FL", start["pvp_type"].Value);
                Assert.Equal(friend, start["opponent_user_id"].Value);
                Assert.True(PvP.Instance.IsHost);
                Assert.Equal(friend, PvP.Instance.OpponentID);
                battle = Reply(replies, "/pvpbattle/start", r => true)["pvp_battle_no"].Value;
                Assert.Equal(battle, Request(requests, "/pvpbattle/check", r => true)["pvp_battle_no"].Value);
                if (then != null) { then(devices, requests, replies); }
            }
            finally
            {
                GameServer.Server.Requested -= asked;
                GameServer.Server.Replied -= answered;
                devices.ForEach(device => device.Dispose());
                // Out of the battle, and this player's friends as the data files give them again.
                if (SceneManager.GetSceneByName("BattleMain").IsValid())
                {
                    BattleSnapShoot.DeletePvPSnapShoot();
                    PvP.Instance.Destroy();
                    ApplicationMain.Instance.SwitchScene(ApplicationScene.Main);
                    Game.RunUntil(() => SceneManager.GetSceneByName("Main").IsValid(), 20);
                }
                // No battle of this side left to resume for the tests after it (a battle check would lead there).
                BattleSnapShoot.DeletePvPSnapShoot();
                BattleTransition.Instance.ResetStatus();
                if (friend != null)
                {
                    bool deleted = false;
                    var api = new FriendDeleteAPI(UserManager.Instance.Session);
                    api.RegisterCallback((s, id, count) => deleted = true, (s, e) => deleted = true);
                    api.Send(ulong.Parse(friend));
                    Game.RunUntil(() => deleted, 10);
                }
                // This player's side of the battle registered, so that no later start finds it unfinished.
                if (battle != null)
                {
                    bool registered = false;
                    var regist = new PvPBattleRegistAPI(UserManager.Instance.Session);
                    regist.RegisterCallback((s, result) => registered = true, (s, e) => registered = true);
                    regist.Send(battle, BattleResult.LOSE, false, 0, 0, 0, false, null, null);
                    Game.RunUntil(() => registered, 10);
                }
                // Home, with no invitation, deck choice or failed preparation ("對戰準備 失敗": close_btn) left open.
                Game.RunUntil(() => {
                    var names = Game.Names();
                    var step = names.FirstOrDefault(n => n.StartsWith("AlertButton_")) ?? new[] { "close_btn", "cancel_btn", "back_btn" }.FirstOrDefault(names.Contains);
                    if (step == null && names.Contains("VSCPUButton"))
                    {
                        // A preparation still waiting for the gone device's deck: left as a pause leaves it.
                        if (MainSceneHelper.RunningReadyProccess) { PvPReadyHelper.ActivatePvPLive(false); PvPReadyHelper.ActivatePvPLive(true); }
                        return true;
                    }
                    step = step ?? "TAB_PVP_BATTLE";
                    Stage.Tap(step);
                    Game.RunFor(1);
                    return false;
                }, 30);
            }
            Assert.True(Game.Names().Contains("VSCPUButton"), "not back home:\n" + string.Join(", ", Game.Names()));
        }

        private static JSONNode Request(List<Tuple<string, JSONNode>> sent, string path, Func<JSONNode, bool> which)
        {
            JSONNode found = null;
            Assert.True(Game.RunUntil(() => { lock (sent) { found = sent.LastOrDefault(r => r.Item1 == path && which(r.Item2))?.Item2; } return found != null; }, 20), "no " + path);
            return found;
        }

        private static JSONNode Reply(List<Tuple<string, JSONNode>> replies, string path, Func<JSONNode, bool> which)
        {
            return Request(replies, path, which);
        }

        /// <summary>Taps name here once it shows; with the other device given, this game's frames run as its Wait runs them.</summary>
        private static void WaitAndTap(string name, OtherDevice inStepWith = null)
        {
            Func<Func<bool>, double, bool> wait = inStepWith == null ? (Func<Func<bool>, double, bool>)Game.RunUntil : inStepWith.Wait;
            Assert.True(wait(() => Game.Names().Contains(name), 30), "no " + name + ":\n" + Game.Texts + "\n" + string.Join(", ", Game.Names()));
            Assert.True(Stage.Tap(name) != null || Player.Program.ClickButton(name), "no visible '" + name + "'");
            wait(() => false, 0.5);
        }
    }
}
