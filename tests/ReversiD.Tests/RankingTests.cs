using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Common.Essentials;
using SimpleJSON;
using Xunit;

namespace ReversiD.Tests
{
    // Jobs 4 and 13: the rankings' tabs, the cup's top after its battles, the past season and the tower's floors,
    // as the server stand-in answers them from the users' kept state.
    public class RankingTests
    {
        /// <summary>
        /// The class match ranking's friend tab lists the user and its friends (/friend/list), none of
        /// the ranking's other users.
        /// </summary>
        [Fact]
        public void ClassMatchFriendTabListsTheUserAndItsFriends()
        {
            Game.StartAtHome();
            var name = Game.Ask("/member/getuserdata")["data"]["user_name"].Value;
            var friends = Game.Ask("/friend/list")["data"]["friend"].Childs.ToList();
            var others = Game.ServerData("classmatch/ranking")["ranking"].Childs.Where(r => friends.All(f => f["user_id"].Value != r["user_id"].Value)).ToList();
            Assert.NotEmpty(others);
            try
            {
                TapThrough("VSPlayerButton", "classMatch_btn", "ranking_btn");
                Assert.True(Game.RunUntil(() => Game.Shows(others[0]["user_name"].Value), 15), Game.Texts);
                Game.Tap("tab_2_btn");
                Assert.True(Game.RunUntil(() => !Game.Shows(others[0]["user_name"].Value), 15), Game.Texts);
                Assert.True(Game.RunUntil(() => Game.Shows(name) && friends.All(f => Game.Shows(f["user_name"].Value)), 5), Game.Texts);
                Assert.DoesNotContain(others, r => Game.Shows(r["user_name"].Value));
            }
            finally
            {
                Game.StartAtHome();
            }
        }

        /// <summary>The BW match ranking's white team tab lists that team's users, none of the black team's.</summary>
        [Fact]
        public void BWMatchTeamTabListsThatTeamsUsers()
        {
            Game.StartAtHome();
            var ranking = Game.ServerData("bwmatch/ranking")["ranking"].Childs.ToList();
            var area = Game.ServerData("/battle/vsplayer")["event"].Childs.Single(e => e["bwmatch_id"] != null);
            var term = area["schedule"].Childs.First(t => t["term"].Value == "battle");
            try
            {
                TapThrough("VSPlayerButton", "剩餘" + (long.Parse(term["to_time"].Value.Substring("@now+".Length)) / 86400000) + "天以上");
                // A BW match not joined yet opens on its team entry: the white team is joined.
                if (Game.RunUntil(() => Game.Names().Contains("w_entry_btn") || Game.Names().Contains("ranking_btn"), 15) && Game.Names().Contains("w_entry_btn")) { Game.Tap("w_entry_btn"); }
                TapThrough("ranking_btn");
                Assert.True(Game.RunUntil(() => ranking.All(r => Game.Shows(r["user_name"].Value)), 15), Game.Texts);
                Game.Tap("tab_2_btn"); // the white team
                Assert.True(Game.RunUntil(() => ranking.All(r => Game.Shows(r["user_name"].Value) == (r["team"].Value == "w")), 15), Game.Texts);
            }
            finally
            {
                Game.StartAtHome();
            }
        }

        /// <summary>
        /// The BW match's team entry (a new device, on no team) counts and lists each team's friends who joined it:
        /// a new friend who joined the white team on the entry and on the white team's friend list, the data file's
        /// friend (on the black team, as bwmatch/ranking has it) only on the black team's.
        /// </summary>
        [Fact]
        public void BWMatchEntryListsTheFriendsOnEachTeam()
        {
            Game.StartAtHome();
            var me = EvdeMex.App.ReversiD.Main.Models.UserManager.Instance.Session.UserId.ToString();
            var users = new List<string>();
            Action<string, JSONNode> answered = (path, data) => { if (path == "/member/getuserdata") { lock (users) { users.Add(data["user_id"].Value); } } };
            GameServer.Server.Replied += answered;
            var area = Game.ServerData("/battle/vsplayer")["event"].Childs.Single(e => e["bwmatch_id"] != null);
            var cell = "剩餘" + (long.Parse(area["schedule"][0]["to_time"].Value.Substring("@now+".Length)) / 86400000) + "天以上";
            var helper = Game.ServerData("friend/list")["friend"][0]["user_name"].Value;
            Func<string, string, JSONClass> data = (key, value) => new JSONClass { { key, value } };
            var other = new OtherDevice(false);
            try
            {
                other.LogIn(90);
                string viewer = null;
                Assert.True(Game.RunUntil(() => { lock (users) { viewer = users.LastOrDefault(id => id != me); } return viewer != null; }, 20), "no user data of the other device");
                // A new user, 隊友, becomes its friend and joins the white team.
                var session = Game.Ask("/auth/session", data("uuid", Game.Ask("/auth/uuid")["data"]["uuid"].Value))["data"]["session"].Value;
                Game.Ask("/member/changename", data("user_name", "隊友"), null, session);
                Game.Ask("/friend/apply", data("user_id", viewer), null, session);
                var request = Game.Ask("/friend/requestlist", null, null, "sess-" + viewer)["data"]["request"][0]["friend_request_no"].Value;
                Game.Ask("/friend/agree", data("friend_request_no", request), null, "sess-" + viewer);
                var join = data("bwmatch_id", area["bwmatch_id"].Value);
                join["team"] = "w";
                Game.Ask("/bwmatch/join", join, null, session);
                other.Tap("VSPlayerButton");
                Assert.True(other.Wait(() => other.Shows("EventCell"), 30), other.Log);
                other.Send("tap " + cell);
                other.Forget();
                Assert.True(other.Wait(() => other.Shows("friend_btn 2") && other.All.Contains("隊友"), 30), other.Log);
                // The white team's list (friend_btn), then the black team's: the last screen shown with its title.
                foreach (var list in new[] { Tuple.Create("friend_btn", "白隊的參加戰友一覧", "隊友", helper), Tuple.Create("friend_btn 2", "黑隊的參加戰友一覧", helper, "隊友") })
                {
                    other.Tap(list.Item1);
                    Func<List<string>> screen = () => { var all = other.All; var title = Array.LastIndexOf(all, list.Item2); return all.Take(title + 1).Reverse().TakeWhile(l => l != "---- screen ----").ToList(); };
                    Assert.True(other.Wait(() => screen().Contains(list.Item3), 30), other.Log);
                    Assert.DoesNotContain(list.Item4, screen());
                    other.Tap("back_btn");
                }
            }
            finally
            {
                GameServer.Server.Replied -= answered;
                other.Dispose();
                Game.StartAtHome();
            }
        }

        /// <summary>
        /// A cup battle played by two devices (PvPJobsTests.StartEventBattle, PlayBothSides): the cup's top then shows this
        /// side's wins, win streak and points as its registration answered them (the points added to those before).
        /// </summary>
        [Fact]
        public void CupTopFollowsTheCupBattlesPlayed()
        {
            Game.StartAtHome();
            var before = Game.Ask("/cup/info")["data"];
            var answers = new List<JSONNode>();
            Action<string, JSONNode> answered = (path, data) => { if (path == "/pvpbattle/regist") { lock (answers) { answers.Add(data); } } };
            GameServer.Server.Replied += answered;
            var area = Game.ServerData("/battle/vsplayer")["event"].Childs.Single(e => e["cup_id"] != null);
            var term = area["schedule"].Childs.First(t => t["term"].Value == "battle");
            var cell = "剩餘" + (long.Parse(term["to_time"].Value.Substring("@now+".Length)) / 86400000) + "天以上";
            var other = new OtherDevice(false);
            try
            {
                other.LogIn(90);
                PvPJobsTests.StartEventBattle(other, cell);
                var game = PvPJobsTests.PlayBothSides(other);
                Assert.True(Game.RunUntil(() => { lock (answers) { return answers.Count == 2; } }, 60), "regist answers: " + answers.Count);
                var mine = answers.First(a => a["status"].Value == (game.Battle.Result == BattleResult.WIN ? "win" : "lose"))["cup"];
                var points = before["point"].AsInt + mine["point_detail"].Childs.Sum(r => r["point"].AsInt);
                PvPJobsTests.LeaveTheResult();
                TapThrough("VSPlayerButton", cell);
                Assert.True(Game.RunUntil(() => Game.Shows(points + "P"), 15), points + "P:\n" + Game.Texts);
                Assert.True(Game.Shows(mine["win_cnt"].AsInt + "W") && Game.Shows(mine["continuous_win_cnt"].AsInt + "W"), Game.Texts);
            }
            finally
            {
                GameServer.Server.Replied -= answered;
                other.Dispose();
                Game.LeaveBattle();
                Game.StartAtHome();
            }
        }

        /// <summary>
        /// The season report of a past season (classmatch/report's first) reads as ended; the tower's floors
        /// count the friends who cleared them: a friend (a new device's user, applied to, it agrees) clears the
        /// first floor; its count is 1, the second's 0, its list (/tower/friend) holds that friend and not the
        /// file's, and the tower ranking (戰友狀況) holds it.
        /// </summary>
        [Fact]
        public void PastSeasonReadsAsEndedAndTowerFloorsListTheFriendsWhoClearedThem()
        {
            Game.StartAtHome();
            Func<string, string, JSONNode> data = (key, value) => new JSONClass { { key, value } };
            var session = Game.Ask("/auth/session", data("uuid", Game.Ask("/auth/uuid")["data"]["uuid"].Value))["data"]["session"].Value;
            var friend = Game.Ask("/member/getuserdata", null, null, session)["data"]["user_id"].Value;
            try
            {
                TapThrough("VSPlayerButton", "classMatch_btn", "SeasonReportButton", "SelectButtonCell");
                Assert.True(Game.RunUntil(() => Game.Names().Contains("SeasonReportDetailView") && Game.Shows("終了"), 15), Game.Texts);
                Assert.DoesNotContain("剩餘", Game.Texts);
                Game.StartAtHome();
                Game.Ask("/friend/apply", data("user_id", friend));
                Game.Ask("/friend/agree", data("friend_request_no", Game.Ask("/friend/requestlist", null, null, session)["data"]["request"][0]["friend_request_no"].Value), null, session);
                Game.Ask("/member/changename", data("user_name", "塔友"), null, session);
                var floors = Game.ServerData("battle/vscpu")["event"].Childs.SelectMany(w => w["area"].Childs).Single(a => a["tower_season"] != null)["stage"].Childs.OrderBy(f => f["stage_no"].AsInt).ToList();
                Game.Ask("/battle/start", data("stage_id", floors[0]["stage_id"].Value), null, session);
                Game.Ask("/battle/regist", data("result", "clear"), null, session);
                // The VS CPU list the game keeps five minutes asked anew, as after a battle.
                EvdeMex.App.ReversiD.Caches.APICacheTable.Unset(EvdeMex.App.ReversiD.Caches.VsCpuAPICache.KEY);
                TapThrough("VSCPUButton", "EventCell");
                Assert.True(Game.RunUntil(() => Game.Shows(floors[0]["stage_name"].Value + "\n1\n") && Game.Shows(floors[1]["stage_name"].Value + "\n0\n"), 15), Game.Texts);
                TapThrough("friend_couter_mc");
                Assert.True(Game.RunUntil(() => Game.Shows("塔友"), 15), Game.Texts);
                Assert.DoesNotContain(Game.ServerData("tower/friend")["friend"][0]["user_name"].Value, Game.Texts);
                TapThrough("back_btn", "friend_situation_mc");
                Assert.True(Game.RunUntil(() => Game.Shows("塔友") && Game.Shows(Game.ServerData("tower/ranking")["ranking"][0]["user_name"].Value), 15), Game.Texts);
            }
            finally
            {
                Game.Ask("/friend/delete", data("user_id", friend));
                Game.StartAtHome();
            }
        }

        private static void TapThrough(params string[] names)
        {
            foreach (var name in names)
            {
                Assert.True(Game.RunUntil(() => Game.Names().Contains(name) || Game.Shows(name), 20), "no " + name + ":\n" + Game.Texts + "\n" + string.Join(", ", Game.Names()));
                Game.RunFor(0.5);
                Game.Tap(name);
            }
        }
    }
}
