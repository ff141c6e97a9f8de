using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using pumpkin.display;
using SimpleJSON;
using UnityEngine.SceneManagement;
using Xunit;

namespace ReversiD.Tests
{
    // Job 4: what follows a PvP battle played by two devices: the result screens tapped through to the
    // home, the friend application offered after a battle against a player who is not a friend, and
    // the gold the battle gave in the home's header.
    public class PvPResultTests
    {
        private const string FriendApplication = "申請成為戰友嗎？";

        /// <summary>
        /// A plain class match (both players at 鑽石1, no promotion series) played by two devices: each side,
        /// the winner too, taps through its result (the class points counted up) to btn_top and the home.
        /// </summary>
        [Fact]
        public void PlainClassMatchsSidesTapThroughTheirResultsToTheHome()
        {
            Game.StartAtHome();
            var me = UserManager.Instance.Session.UserId.ToString();
            var users = new List<string>();
            Action<string, JSONNode> answered = (path, data) => { if (path == "/member/getuserdata") { lock (users) { users.Add(data["user_id"].Value); } } };
            GameServer.Server.Replied += answered;
            var had = Game.Server.PutInClass(me, ClassMatchId.DI_1);
            var other = new OtherDevice(false);
            try
            {
                other.LogIn(90);
                string rival = null;
                Assert.True(Game.RunUntil(() => { lock (users) { rival = users.LastOrDefault(id => id != me); } return rival != null; }, 20), "no user data of the other device");
                Game.Server.PutInClass(rival, ClassMatchId.DI_1);
                Play(other, "classMatch_btn", "start_btn", "ArrowRight", "select_btn");
                TapThroughTheResult();
                TapThroughTheResult(other);
            }
            finally
            {
                GameServer.Server.Replied -= answered;
                other.Dispose();
                Game.Server.PutInClass(me, had);
            }
        }

        /// <summary>
        /// After a quick match against a player who is not a friend, btn_top of the result brings the friend
        /// application (answered no), and the home's header shows the gold the server keeps, the battle's reward added.
        /// </summary>
        [Fact]
        public void QuickMatchAgainstANonFriendOffersTheFriendApplicationAndItsGoldShowsInTheHeader()
        {
            Game.StartAtHome();
            var gold = Game.Ask("/member/getuserdata")["data"]["gold"].Value;
            var other = new OtherDevice(false);
            try
            {
                other.LogIn(90);
                Play(other, "practice_btn", "random_btn", "select_btn");
                Assert.True(TapThroughTheResult(), "no friend application after the battle");
                var now = Game.Ask("/member/getuserdata")["data"]["gold"].Value;
                Assert.NotEqual(gold, now);
                Assert.True(Game.RunUntil(() => Game.Shows(now), 10), "the header's gold is not the server's " + now + ":\n" + Game.Texts);
                TapThroughTheResult(other);
            }
            finally
            {
                other.Dispose();
            }
        }

        /// <summary>
        /// A colosseum win that reaches a reward (the other device's first win: this side puts where it falls furthest
        /// behind), its device quit before its result is registered: started again, its home registers the win, and
        /// AIBattleEnd leads to the result with the reward and btn_top, then home with the header's gold the server's.
        /// The other device plays paced: it finds this device and hosts, and its first messages come once this side's
        /// main scene has closed (the guest's main scene closing drops the messages that came before it).
        /// This side plays deck 1 as the data file gives it (the deck tests change it, and a stronger deck wins even so; it is
        /// put back after), the other device its box's 16 strongest cards: the side behind loses by more than a power-up of a card.
        /// </summary>
        [Fact]
        public void RecoveredColosseumWinWithARewardShowsItAndGoesHome()
        {
            Game.StartAtHome();
            var me = UserManager.Instance.Session.UserId.ToString();
            var had = Game.Ask("/deck/list")["data"]["deck"]["list"].Childs.First(d => d["deck_no"].AsInt == 1);
            Game.Ask("/deck/setdeck", Game.ServerData("/deck/list")["deck"]["list"][0]);
            var strongest = new JSONClass();
            strongest["deck_no"] = "1";
            foreach (var card in Game.ServerData("/deck/list")["card_box"]["card"].Childs.OrderByDescending(c => c["hp"].AsInt).Take(16)) { strongest["card_uqid"].Add(card["card_uqid"]); }
            strongest["leader_card_uqid"] = strongest["card_uqid"][0];
            var users = new List<string>();
            var won = false;
            Action<string, JSONNode> answered = (path, data) => { if (path == "/member/getuserdata") { lock (users) { users.Add(data["user_id"].Value); } } };
            Action<string, JSONNode> registered = (path, data) => { if (path == "/pvpbattle/regist" && data["result"].Value == "win") { won = true; } };
            GameServer.Server.Replied += answered;
            GameServer.Server.Requested += registered;
            var area = Game.ServerData("/battle/vsplayer")["event"].Childs.Single(e => e["colosseum_id"] != null);
            var reward = area["reward"].Childs.Single(r => r["need_win_cnt"].AsInt == 1)["amount"].Value + "金幣";
            var other = new OtherDevice(true);
            try
            {
                other.LogIn(90);
                string theirs = null;
                Assert.True(Game.RunUntil(() => { lock (users) { theirs = users.LastOrDefault(id => id != me); } return theirs != null; }, 20), "no user data of the other device");
                Game.Ask("/deck/setdeck", strongest, null, "sess-" + theirs);
                PvPJobsTests.StartEventBattle(other, "剩餘" + (long.Parse(area["schedule"][0]["to_time"].Value.Substring("@now+".Length)) / 86400000) + "天以上");
                Assert.Equal(BattleResult.LOSE, PvPJobsTests.PlayBothSides(other, Behind, 400).Battle.Result);
                var dataDir = other.DataDir;
                other.Dispose();
                Assert.False(won, "the other device registered its win before it quit");
                PvPJobsTests.LeaveTheResult();

                other = new OtherDevice(false, dataDir);
                other.LogIn(90);
                Assert.True(Game.RunUntil(() => won, 20), "the win not registered at the other device's login");
                var shown = other.All.Length;
                other.Tap("AIBattleEnd");
                Assert.True(other.Wait(() => {
                    if (other.Shows("resultHit") && !other.Shows("btn_top")) { other.Send("tap resultHit"); other.Forget(); other.Wait(() => false, 1); }
                    return other.Shows("btn_top");
                }, 60), "no btn_top on the recovered result:\n" + other.Log);
                Assert.Contains(reward, other.All.Skip(shown));
                var gold = Game.Ask("/member/getuserdata", null, null, "sess-" + theirs)["data"]["gold"].Value;
                shown = other.All.Length;
                Assert.True(other.Wait(() => {
                    var tap = new[] { "no_btn", "btn_top" }.FirstOrDefault(other.Shows);
                    if (tap != null) { other.Send("tap " + tap); other.Forget(); }
                    return other.Shows("VSPlayerButton") && other.All.Skip(shown).Contains(gold);
                }, 60), "not home with the header's gold " + gold + ":\n" + other.Log);
            }
            finally
            {
                GameServer.Server.Replied -= answered;
                GameServer.Server.Requested -= registered;
                other.Dispose();
                Game.LeaveBattle();
                Game.StartAtHome();
                Game.Ask("/deck/setdeck", had);
            }
        }

        /// <summary>This side's put that leaves its HP rate furthest behind the other's (simulated on a copy of the game).</summary>
        private static PlaceRsvCommand Behind(GameMaster game)
        {
            var choice = new PlaceRsvCommand();
            var worst = float.MaxValue;
            foreach (var card in game.PlayersDeck.BackStage.Entries.Where(c => c != null))
            {
                foreach (var cell in game.Board.PuttableCells(game.PlayersRegion))
                {
                    var copy = game.Clone();
                    copy.PutPiece(copy.PlayersRegion, copy.PlayersDeck.BackStage.GetCardByUqId(card.UqId), cell.Col, cell.Row, TraverseContext.AI_SIMULATION);
                    var lead = (float)copy.PlayersDeck.CurrentHP / copy.PlayersDeck.TotalHP - (float)copy.OpponentsDeck.CurrentHP / copy.OpponentsDeck.TotalHP;
                    if (lead < worst) { worst = lead; choice.Place(cell.Col, cell.Row, card.UqId); }
                }
            }
            return choice;
        }

        /// <summary>Both devices search by those taps from the PvP button, are matched and play each side's moves to the end.</summary>
        private static void Play(OtherDevice other, params string[] taps)
        {
            Game.ClosePopupsUntil("VSPlayerButton");
            Game.TapThrough(new[] { "VSPlayerButton" }.Concat(taps).ToArray());
            foreach (var name in new[] { "VSPlayerButton" }.Concat(taps))
            {
                other.Tap(name);
            }
            Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestBattleTests.CurrentGame() != null, 60), "no battle:\n" + Game.Texts + "\n" + other.Log);
            PvPJobsTests.PlayBothSides(other);
        }

        /// <summary>
        /// Taps this device's result through (its hits, then btn_top) to the home; the friend application
        /// answered no. Gives whether it came.
        /// </summary>
        internal static bool TapThroughTheResult()
        {
            var offered = false;
            Assert.True(Game.RunUntil(() => {
                var names = Stage.VisibleNames();
                var tap = Game.Shows(FriendApplication) ? "no_btn" : new[] { "btn_top", "expHit", "resultHit" }.FirstOrDefault(names.Contains);
                offered |= tap == "no_btn";
                if (tap != null) { Stage.Tap(tap); Game.RunFor(1); }
                return !SceneManager.GetSceneByName("BattleMain").IsValid() && Game.Names().Contains("VSPlayerButton");
            }, 90), "not home from the result:\n" + Game.Texts + "\n" + string.Join(", ", Stage.VisibleNames()));
            return offered;
        }

        /// <summary>The other device's result tapped through the same way.</summary>
        private static void TapThroughTheResult(OtherDevice other)
        {
            Assert.True(other.Wait(() => {
                var tap = new[] { "no_btn", "btn_top", "expHit", "resultHit" }.FirstOrDefault(other.Shows);
                if (tap != null) { other.Send("tap " + tap); other.Forget(); }
                return other.Shows("VSPlayerButton");
            }, 90), "the other device is not home from its result:\n" + other.Log);
        }
    }
}
