using System;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD;
using EvdeMex.App.ReversiD.AI;
using EvdeMex.App.ReversiD.Battles;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Battles.Presentations.Pieces;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.PvPs;
using EvdeMex.App.ReversiD.Services;
using pumpkin.display;
using SimpleJSON;
using TouchScript;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace ReversiD.Tests
{
    // Jobs 4 and 5: player-against-player battles, custom battle rooms (jobs 15 and 17: FirstPlayAndChatTests;
    // a stamp between two devices is checked in the two-device battle here). The PvP tab's screens are
    // reached by taps; a second player is another device signed up on the same server (its API
    // classes) or a second `player` process.
    public class PvPJobsTests
    {
        private static T Call<T>(Action<Action<T>, Action<APIError>> send) where T : class
        {
            T result = null;
            APIError failed = null;
            send(r => result = r, e => failed = e);
            Assert.True(Game.RunUntil(() => result != null || failed != null), "no answer");
            Assert.True(failed == null, "failed: " + (failed == null ? "" : failed.Status.ToString()));
            return result;
        }

        /// <summary>A second player signs up on the same server (another device), as the login does.</summary>
        private static ImmutableSessionModel SignUpAnotherPlayer()
        {
            string uuid = PlayerPrefs.GetString(ImmutableSessionModel.UUID_KEY, null);
            string salt = PlayerPrefs.GetString(ImmutableSessionModel.SALT_KEY, null);
            var device = Call<ImmutableSessionModel>((ok, ng) =>
            {
                var api = new UuidAPI();
                api.RegisterCallback((s, m) => ok(m), (s, e) => ng(e));
                api.Send(null, null, null);
            });
            var session = Call<ImmutableSessionModel>((ok, ng) =>
            {
                var api = new SessionAPI();
                api.RegisterCallback((s, m) => ok(m), (s, e) => ng(e));
                api.Send(device.UUID, device.Salt, null);
            });
            // The sign-up saved its device; this device keeps its own account.
            if (uuid != null)
            {
                PlayerPrefs.SetString(ImmutableSessionModel.UUID_KEY, uuid);
                PlayerPrefs.SetString(ImmutableSessionModel.SALT_KEY, salt);
                PlayerPrefs.Save();
            }
            return session;
        }

        private static Tuple<PvPBattleOpponentModel, string> QuickSearch(ImmutableSessionModel session, string ticket)
        {
            return Call<Tuple<PvPBattleOpponentModel, string>>((ok, ng) =>
            {
                var api = new PvPBattleQuickSearchAPI(session);
                api.RegisterCallback((s, opponent, t) => ok(Tuple.Create(opponent, t)), (s, e) => ng(e));
                api.Send(ticket, new CardDeckModel(DeckType.NORMAL, 1));
            });
        }

        [Fact]
        public void Job4_QuickMatchPairsTwoPlayersAndRelaysAMove()
        {
            Game.StartAtHome();
            // Two other devices (the running game keeps its own sockets on the relay as its user).
            var me = SignUpAnotherPlayer();
            var rival = SignUpAnotherPlayer();
            Assert.NotEqual(me.UserId, rival.UserId);

            // The first searcher waits; the second is given the first, and the socket server to
            // play on, and hosts; the first is reached by the host's invitation, not by its search.
            var first = QuickSearch(me, null);
            Assert.Null(first.Item1);
            var rivalFound = QuickSearch(rival, null).Item1;
            Assert.Equal(me.UserId, rivalFound.UserId);
            Assert.StartsWith("ws://127.0.0.1", rivalFound.PlayServer);
            Assert.Null(QuickSearch(me, first.Item2).Item1);

            // The host makes the room, the guest enters it, and a placed piece goes across.
            var host = new PvPPlayConnection("HOST");
            var guest = new PvPPlayConnection("GUEST");
            host.Connect(rivalFound.PlayServer, rival.Session, rival.UserId);
            guest.Connect(rivalFound.PlayServer, me.Session, me.UserId);
            Assert.True(Game.RunUntil(() => host.AuthSucceed && guest.AuthSucceed, 20), "auth: " + host.DebugMessage + " / " + guest.DebugMessage + " " + rivalFound.PlayServer);
            host.CreateRoom(me.UserId.ToString(), PvPReadyType.QU.ToString(), "1", null);
            Assert.True(Game.RunUntil(() => host.EnteredRoomAsHost, 20), "no room: " + host.State);
            guest.EnterRoom(host.RoomId);
            Assert.True(Game.RunUntil(() => guest.EnteredRoomAsGuest, 20), "not entered: " + guest.State);
            Assert.Equal(rival.UserId, guest.OpponentId);

            JSONNode received = null;
            guest.ListenOneShot(CommandType.PLACED_PIECE, node => received = node);
            var move = new JSONClass();
            move["col"].AsInt = 3;
            move["row"].AsInt = 5;
            move["uqid"] = "u007";
            host.Game(CommandType.PLACED_PIECE, move);
            Assert.True(Game.RunUntil(() => received != null, 20), "the move never arrived");
            Assert.Equal(3, received["col"].AsInt);
            Assert.Equal(5, received["row"].AsInt);
            Assert.Equal("u007", received["uqid"].Value);
            // Moves sent and done before the next frame, then the leave (no ping after it): the leave's own send is
            // reported (a flag the sends shared told two sends done between frames as one: a battle's end waited forever).
            var left = false;
            host.StopHeartBeat();
            for (var i = 0; i < 10; i++) { host.Game(CommandType.PLACED_PIECE, move, () => { }); }
            System.Threading.Thread.Sleep(500);
            Game.RunFor(0.1);
            host.Leave(() => left = true);
            Assert.True(Game.RunUntil(() => left, 10), "the leave's send was never reported");
            host.Destroy();
            guest.Destroy();
        }

        /// <summary>Taps the text field of that name, as a person does, and types into the keyboard it opened.</summary>
        private static void TypeInto(string field, string text)
        {
            WaitAndTap(field);
            var keyboard = TouchScreenKeyboard.Shown;
            Assert.True(keyboard != null && keyboard.active, "no keyboard opened by " + field);
            keyboard.text = text;
            keyboard.status = TouchScreenKeyboard.Status.Done;
            keyboard.active = false;
            Game.RunFor(0.5);
        }

        private static void WaitAndTap(string name, double seconds = 20)
        {
            Assert.True(Game.RunUntil(() => Game.Names().Contains(name), seconds), "no " + name + ":\n" + Game.Texts + "\n" + string.Join(", ", Game.Names()));
            Game.Tap(name);
        }

        private static CustomBattleInfoModel RoomOf(ImmutableSessionModel session)
        {
            return Call<CustomBattleInfoModel>((ok, ng) =>
            {
                var api = new CustomBattleInfoAPI(session);
                api.RegisterCallback((s, m) => ok(m), (s, e) => ng(e));
                api.Send();
            });
        }

        /// <summary>
        /// Job 5 by taps: a search for a room number that no room has finds none (the empty result); the
        /// player creates a room (name and capacity typed into its fields, its entry term's length chosen, confirmed) and waits in its entry
        /// term as its promoter; a second device finds it by its number and joins; the promoter's screen learns
        /// of the second member (the member list with their last logins) and starts the room, which then is in
        /// its battle term, and the member is taken there; its ranking and top 3 (its members), the reports of
        /// the rooms played (this one) and the prize box (its gold added) are shown.
        /// </summary>
        [Fact]
        public void Job5_CustomBattleRoomCreatedByTapsIsFoundJoinedAndStarted()
        {
            Game.StartAtHome();
            var me = UserManager.Instance.Session;
            Game.ClosePopupsUntil("VSPlayerButton");
            var searched = new List<JSONNode>();
            Action<string, JSONNode> replied = (path, data) => { if (path == "/custombattle/searchid") { lock (searched) { searched.Add(data); } } };
            GameServer.Server.Replied += replied;
            try
            {
                foreach (var name in new[] { "VSPlayerButton", "customBattle_btn", "search_btn" })
                {
                    WaitAndTap(name);
                }
                TypeInto("id_input_mc", "999999");
                WaitAndTap("id_search_btn");
                Assert.True(Game.RunUntil(() => { lock (searched) { return searched.Count == 1; } }, 20), "no search:\n" + Game.Texts);
                Assert.Equal(0, searched[0]["custom_battle"].Count);
                Assert.True(Game.RunUntil(() => Game.Shows("搜尋結果"), 10), Game.Texts);
                WaitAndTap("back_btn");
                WaitAndTap("back_btn");

                WaitAndTap("create_battle_btn");
                var typed = "週末大會" + (me.UserId % 100);
                TypeInto("name_input_mc", typed);
                TypeInto("capacity_input_mc", "12");
                // The entry term's length picked from its menu: its first choice, 5 minutes.
                foreach (var name in new[] { "entryduration_pulldown_mc", "SelectButtonCell", "complete_btn" }) { WaitAndTap(name); }
                Assert.True(Game.Shows("5分"), Game.Texts);
                Game.Tap("PriceFooterButton");
                WaitAndTap("AlertButton_DARK_BROWN_2"); // 是
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("start_mc"), 30), "no promoter's entry term:\n" + Game.Texts + "\n" + string.Join(", ", Stage.VisibleNames()));
                Assert.True(Game.Shows(typed), Game.Texts);

                var mine = RoomOf(me).BattleArea;
                Assert.Equal(typed, mine.Name);
                Assert.Equal(12, mine.CapacityUserNum);
                Assert.Equal(me.UserId.ToString(), mine.Promoter.UserId.ToString());
                Assert.Equal(BattleScheduleTerm.ENTRY, mine.CurrentScheduleTerm);
                var entry = mine.ScheduleList.GetSchedule(BattleScheduleTerm.ENTRY);
                Assert.InRange(entry.ToTime - entry.FromTime, 5 * 60000, 5 * 60000 + 2000);

                // A second device looks the room up by its number and joins it, by taps. Paced, as a person's device
                // runs: its screen is printed once its texts stay the same half a second, which unpaced its entry
                // term's ticker (a line each 4 s of its time, one a member) never lets them do once names differ.
                using (var other = new OtherDevice(true))
                {
                    other.LogIn(90);
                    foreach (var name in new[] { "VSPlayerButton", "customBattle_btn", "search_btn", "id_input_mc" }) { other.Tap(name); }
                    other.Send("type " + mine.Id);
                    foreach (var name in new[] { "id_search_btn", "CustomBattleCell", "PriceFooterButton", "AlertButton_DARK_BROWN_2" }) { other.Tap(name); }
                    Assert.True(other.Wait(() => other.Shows("cancel_btn_mc"), 30) || RoomOf(me).BattleArea.CurrentUserNum == 2, "not joined:\n" + other.Log);

                    // The promoter's screen polls the entries; its member list shows both members' last logins.
                    Assert.True(Game.RunUntil(() => Game.Shows("2/" + mine.CapacityUserNum), 20), "the second member never showed:\n" + Game.Texts);
                    WaitAndTap("list_btn_mc");
                    Assert.True(Game.RunUntil(() => Game.Texts.Split('\n').Count(l => l.EndsWith("前登入") || l == "剛剛登入") == 2 && !Game.Shows("天前登入"), 20), "no members' last logins:\n" + Game.Texts);
                    WaitAndTap("back_btn");
                    // With two it may start the room at once: the member waiting in the entry term is told and taken to the battle.
                    WaitAndTap("start_mc");
                    WaitAndTap("AlertButton_DARK_BROWN_2"); // 是
                    Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("start_btn"), 30), "no battle term:\n" + Game.Texts + "\n" + string.Join(", ", Stage.VisibleNames()));
                    Assert.Equal(BattleScheduleTerm.BATTLE, RoomOf(me).BattleArea.CurrentScheduleTerm);
                    Assert.True(other.Wait(() => other.All.Any(l => l.Contains("開始了")), 30), "the member was not told of the start:\n" + other.Log);
                    other.Tap("AlertButton_LIGHT_BROWN_2");
                    Assert.True(other.Wait(() => other.Shows("start_btn"), 30), "the member was not taken to the battle:\n" + other.Log);
                }
                // The battle term's top 3 and ticker are the room's own members'.
                Assert.False(Game.Shows(Game.ServerData("custombattle/info")["top_ranking"][0]["user_name"].Value), Game.Texts);

                // Its ranking (the battle term's top 3: its two members), the reports of the rooms played, and the prize box.
                WaitAndTap("top3_mc");
                Assert.True(Game.RunUntil(() => Game.Shows("排名"), 20), "no ranking:\n" + Game.Texts + "\n" + string.Join(", ", Game.Names()));
                Assert.Equal(2, Game.Names().Count(n => n == "RankingCell" || n.StartsWith("RankingCell ")));
                WaitAndTap("back_btn");
                WaitAndTap("back_btn");
                // The reports list the room the player was in.
                WaitAndTap("history_btn");
                Assert.True(Game.RunUntil(() => Game.Shows(typed), 20), "the room is not reported:\n" + Game.Texts);
                Assert.False(Game.Shows(Game.ServerData("custombattle/report")["custom_battle"][0]["custom_battle_name"].Value), Game.Texts);
                WaitAndTap("CustomBattleCell");
                // A room still in its battle term has no report yet: the game's alert says so.
                Assert.True(Game.RunUntil(() => Game.Shows("集計・結果掲載期間外"), 20), "no report's alert:\n" + Game.Texts);
                WaitAndTap(Stage.VisibleNames().First(n => n.StartsWith("AlertButton_")));
                WaitAndTap("back_btn");
                // The prize received is added to the player's gold.
                var gold = Game.Ask("/member/getuserdata")["data"]["gold"].AsDouble;
                WaitAndTap("reward_btn");
                WaitAndTap("AlertButton_DARK_BROWN_2"); // 是
                Assert.True(Game.RunUntil(() => Game.Shows("打開了寶箱"), 20), "no prize:\n" + Game.Texts);
                var prize = Game.ServerData("custombattle/receiveprize");
                Assert.Equal(gold + prize["gold_after"].AsDouble - prize["gold_before"].AsDouble, Game.Ask("/member/getuserdata")["data"]["gold"].AsDouble);
            }
            finally
            {
                GameServer.Server.Replied -= replied;
                BackHome();
                // The promoter's cancel ends the room: the player is in no room for the tests after.
                Game.Ask("/custombattle/cancel", Data("custom_battle_id", RoomOf(me).BattleArea.Id));
            }
        }

        private static JSONClass Data(string key, string value)
        {
            var node = new JSONClass();
            node[key] = value;
            return node;
        }

        /// <summary>A room the player made (its entry term's length, minutes), joined by another player and started by this one: its id.</summary>
        private static string StartedRoom(ImmutableSessionModel member, double minutes)
        {
            var create = Data("custom_battle_name", "房" + minutes);
            create["capacity_user_num"].AsInt = 10;
            create["entry_duration_min"].AsDouble = minutes;
            Assert.Equal("0", Game.Ask("/custombattle/create", create)["status"].Value);
            var id = Game.Ask("/custombattle/info")["data"]["custom_battle_id"].Value;
            Assert.Equal("0", Game.Ask("/custombattle/join", Data("custom_battle_id", id), null, member.Session)["status"].Value);
            Assert.Equal("0", Game.Ask("/custombattle/start", Data("custom_battle_id", id))["status"].Value);
            return id;
        }

        /// <summary>A battle the member started against the player (in the room, or none), the player's win registered by both: the player's regist answer.</summary>
        private static JSONNode PlayerWins(ImmutableSessionModel member, string room)
        {
            var start = Data("pvp_type", room == null ? "QU" : "CB");
            start["opponent_user_id"] = UserManager.Instance.Session.UserId.ToString();
            if (room != null) { start["custom_battle_id"] = room; }
            var battle = Game.Ask("/pvpbattle/start", start, null, member.Session)["data"]["pvp_battle_no"].Value;
            var lost = Data("pvp_battle_no", battle);
            lost["result"] = "lose";
            Game.Ask("/pvpbattle/regist", lost, null, member.Session);
            var won = Data("pvp_battle_no", battle);
            won["result"] = "win";
            return Game.Ask("/pvpbattle/regist", won)["data"];
        }

        /// <summary>
        /// Job 5: a player in no room has no prize (the box's 「沒有參加獎勵。」, a receive gives nothing); the
        /// room battles its members register count in the room's ranking (a battle outside the room does not):
        /// the winner's own figures (rank, points, wins) on the battle term's screen, its top 3 and ranking.
        /// </summary>
        [Fact]
        public void Job5_TheRoomBattlesItsMembersRegisterCountInItsRanking()
        {
            Game.StartAtHome();
            Game.ClosePopupsUntil("VSPlayerButton");
            var member = SignUpAnotherPlayer();
            string room = null;
            try
            {
                foreach (var name in new[] { "VSPlayerButton", "customBattle_btn", "reward_btn" }) { WaitAndTap(name); }
                Assert.True(Game.RunUntil(() => Game.Shows("沒有參加獎勵。"), 20), "a prize without a room:\n" + Game.Texts);
                var none = Game.Ask("/custombattle/receiveprize")["data"];
                Assert.Equal(none["gold_before"].AsDouble, none["gold_after"].AsDouble);
                Assert.Equal(0, none["message"].Count);
                BackHome();

                room = StartedRoom(member, 15);
                PlayerWins(member, null);
                var rows = Game.ServerData("/pvpbattle/regist")["custom_battle"]["point_detail"];
                var win = rows.Childs.Single(r => r["type"].Value == "win")["point"].AsInt;
                var lose = rows.Childs.Single(r => r["type"].Value == "lose")["point"].AsInt;
                var answer = PlayerWins(member, room)["custom_battle"];
                Assert.Equal(win, answer["point"].AsInt);
                Assert.Equal(1, answer["win_cnt"].AsInt);

                foreach (var name in new[] { "VSPlayerButton", "customBattle_btn", "CustomBattleCell" }) { WaitAndTap(name); }
                Assert.True(Game.RunUntil(() => Game.Shows("1R") && Game.Shows(win + "P") && Game.Shows("1W"), 20), "the winner's own figures:\n" + Game.Texts);
                var top3 = Game.Texts;
                Assert.True(top3.IndexOf(win + "pt") >= 0 && top3.IndexOf(win + "pt") < top3.IndexOf(lose + "pt"), "the top 3:\n" + top3);
                WaitAndTap("top3_mc");
                Assert.True(Game.RunUntil(() => Game.Shows(win + "P") && Game.Shows(lose + "P"), 20), "the ranking:\n" + Game.Texts);
            }
            finally
            {
                BackHome();
                if (room != null) { Game.Ask("/custombattle/cancel", Data("custom_battle_id", room)); }
            }
        }

        /// <summary>
        /// Job 5: a room's battle term ends (as long as its entry term chosen, here half a minute), then its
        /// totalization term (a fifth of it) and its result term follow: the past room of the player's
        /// reports opens its totalization screen, then its result screen with the room's top 3.
        /// </summary>
        [Fact]
        public void Job5_ARoomsBattleTermEndsInItsTotalizationThenItsResult()
        {
            Game.StartAtHome();
            Game.ClosePopupsUntil("VSPlayerButton");
            var member = SignUpAnotherPlayer();
            string room = null;
            try
            {
                room = StartedRoom(member, 0.5);
                var win = PlayerWins(member, room)["custom_battle"]["point"].AsInt;
                var schedule = RoomOf(UserManager.Instance.Session).BattleArea.ScheduleList;
                foreach (var name in new[] { "VSPlayerButton", "customBattle_btn", "history_btn" }) { WaitAndTap(name); }
                Func<BattleScheduleTerm, bool> reached = term => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() > schedule.GetSchedule(term).FromTime + 200;
                Assert.True(Game.RunUntil(() => reached(BattleScheduleTerm.TOTALIZATION), 60), "no totalization term");
                WaitAndTap("CustomBattleCell");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("CustomBattleTotalizationView"), 10), "no totalization:\n" + Game.Texts + "\n" + string.Join(", ", Stage.VisibleNames()));
                WaitAndTap("back_btn");
                Assert.True(Game.RunUntil(() => reached(BattleScheduleTerm.RESULT), 30), "no result term");
                WaitAndTap("CustomBattleCell");
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("CustomBattleResultTermView") && Game.Shows(win + "pt"), 20), "no result:\n" + Game.Texts + "\n" + string.Join(", ", Stage.VisibleNames()));
            }
            finally
            {
                BackHome();
                if (room != null) { Game.Ask("/custombattle/cancel", Data("custom_battle_id", room)); }
            }
        }

        /// <summary>
        /// Job 5: a room past its terms is neither offered nor joined: the recommend list leaves it out, and its
        /// member, finding it by its number, is refused a second join (the game's 「指定的自訂大賽不在申請期間。」),
        /// the room keeping its two members.
        /// </summary>
        [Fact]
        public void Job5_AnEndedRoomIsNeitherOfferedNorJoinedAgain()
        {
            Game.StartAtHome();
            Game.ClosePopupsUntil("VSPlayerButton");
            var member = SignUpAnotherPlayer();
            string room = null;
            try
            {
                room = StartedRoom(member, 0.1);
                var result = RoomOf(UserManager.Instance.Session).BattleArea.ScheduleList.GetSchedule(BattleScheduleTerm.RESULT);
                Assert.True(Game.RunUntil(() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() > result.ToTime + 200, 30), "the room is not over");
                foreach (var name in new[] { "VSPlayerButton", "customBattle_btn", "recommend_btn" }) { WaitAndTap(name); }
                Assert.True(Game.RunUntil(() => Game.Shows("推薦"), 20), "no recommend list:\n" + Game.Texts);
                Assert.False(Game.Shows("房0.1"), Game.Texts);
                WaitAndTap("back_btn");
                WaitAndTap("search_btn");
                TypeInto("id_input_mc", room);
                foreach (var name in new[] { "id_search_btn", "CustomBattleCell", "PriceFooterButton", "AlertButton_DARK_BROWN_2" }) { WaitAndTap(name); }
                Assert.True(Game.RunUntil(() => Game.Shows("指定的自訂大賽不在申請期間。"), 20), "joined an ended room:\n" + Game.Texts);
                WaitAndTap("AlertButton_LIGHT_BROWN_2");
                Assert.True(Game.RunUntil(() => Game.Shows("搜尋結果") && Game.Shows("2/10"), 20), "the room's members:\n" + Game.Texts);
            }
            finally
            {
                BackHome();
                if (room != null) { Game.Ask("/custombattle/cancel", Data("custom_battle_id", room)); }
            }
        }

        /// <summary>
        /// The event matches of the PvP tab (colosseum, BW match, cup): each area's cell (found by the
        /// time left it shows) opens its screen, whose start and deck select send that area's search
        /// (/pvpbattle/colosseum with its colosseum_id, /pvpbattle/bwmatch with its bwmatch_id,
        /// /pvpbattle/cup with its cup_id); the class match's button, its start and the deck swiped to
        /// send /pvpbattle/classmatch with that deck and /classmatch/info's season; cancelling a
        /// search leaves it (/pvpbattle/...leave).
        /// </summary>
        [Fact]
        public void Job4_EventMatchesAreSearchedFromTheirAreasByTaps()
        {
            Game.StartAtHome();
            Game.ClosePopupsUntil("VSPlayerButton");
            var sent = new List<Tuple<string, JSONNode>>();
            Action<string, JSONNode> watch = (path, data) => { lock (sent) { sent.Add(Tuple.Create(path, data)); } };
            GameServer.Server.Requested += watch;
            BackHome();
            try
            {
                foreach (var kind in new[] { Tuple.Create("colosseum_id", "/pvpbattle/colosseum"), Tuple.Create("bwmatch_id", "/pvpbattle/bwmatch"), Tuple.Create("cup_id", "/pvpbattle/cup") })
                {
                    var area = Game.ServerData("/battle/vsplayer")["event"].Childs.Single(e => e[kind.Item1] != null);
                    // The time its battle term has left ("@now+MS"), in whole days, as its cell shows it.
                    var term = area["schedule"].Childs.First(t => t["term"].Value == "battle");
                    var left = "剩餘" + (long.Parse(term["to_time"].Value.Substring("@now+".Length)) / 86400000) + "天以上";
                    BackHome();
                    WaitAndTap("VSPlayerButton");
                    Assert.True(Game.RunUntil(() => Game.Shows(left), 20), "no " + left + ":\n" + Game.Texts);
                    Game.Tap(left);
                    // A BW match not joined yet opens on its team entry (PvPScreensTests): the white team is joined.
                    if (Game.RunUntil(() => Stage.VisibleNames().Contains("w_entry_btn") || Stage.VisibleNames().Contains("start_btn"), 20) && Stage.VisibleNames().Contains("w_entry_btn")) { Game.Tap("w_entry_btn"); }
                    WaitAndTap("start_btn");
                    lock (sent) { sent.Clear(); }
                    WaitAndTap("select_btn");
                    Assert.True(Game.RunUntil(() => { lock (sent) { return sent.Any(r => r.Item1 == kind.Item2); } }, 20), "no " + kind.Item2 + ":\n" + Game.Texts);
                    lock (sent) { Assert.Equal(area[kind.Item1].Value, sent.First(r => r.Item1 == kind.Item2).Item2[kind.Item1].Value); }
                    WaitAndTap("cancel_btn");
                    Assert.True(Game.RunUntil(() => { lock (sent) { return sent.Any(r => r.Item1 == kind.Item2 + "leave"); } }, 20), "no " + kind.Item2 + "leave");
                    Game.RunFor(1);
                    // The deck select under the search closes with its own cancel.
                    Game.RunUntil(() => {
                        if (Stage.VisibleNames().Contains("SelectDeckViewFooter")) { Stage.Tap("cancel_btn"); Game.RunFor(0.5); }
                        return !Stage.VisibleNames().Contains("SelectDeckViewFooter");
                    }, 10);
                    WaitAndTap("TAB_PVP_BATTLE");
                }
                BackHome();
                WaitAndTap("VSPlayerButton");
                WaitAndTap("classMatch_btn");
                WaitAndTap("start_btn");
                WaitAndTap("ArrowRight");
                Game.RunFor(1);
                lock (sent) { sent.Clear(); }
                WaitAndTap("select_btn");
                Assert.True(Game.RunUntil(() => { lock (sent) { return sent.Any(r => r.Item1 == "/pvpbattle/classmatch"); } }, 20), "no /pvpbattle/classmatch:\n" + Game.Texts);
                lock (sent)
                {
                    var search = sent.First(r => r.Item1 == "/pvpbattle/classmatch").Item2;
                    Assert.Equal(2, search["deck_no"].AsInt);
                    Assert.Equal(Game.ServerData("/classmatch/info")["season"].Value, search["class_match_season"].Value);
                }
                WaitAndTap("cancel_btn");
                Assert.True(Game.RunUntil(() => { lock (sent) { return sent.Any(r => r.Item1 == "/pvpbattle/classmatchleave"); } }, 20), "no /pvpbattle/classmatchleave");
            }
            finally
            {
                GameServer.Server.Requested -= watch;
                BackHome();
            }
        }

        /// <summary>
        /// Near battle (practice -> near): with the device at a place (the device stand-in's
        /// REVERSID_LOCATION), the search sends that place (/pvpbattle/nearsearch lat/lon) and lists
        /// a user searching there with its last login; cancelling it leaves it (/pvpbattle/nearsearchleave).
        /// </summary>
        [Fact]
        public void Job4_NearBattleIsSearchedAtTheDevicesLocation()
        {
            Game.StartAtHome();
            Game.ClosePopupsUntil("VSPlayerButton");
            var sent = new List<Tuple<string, JSONNode>>();
            Action<string, JSONNode> watch = (path, data) => { lock (sent) { sent.Add(Tuple.Create(path, data)); } };
            string location = Environment.GetEnvironmentVariable(LocationService.SETTING);
            Environment.SetEnvironmentVariable(LocationService.SETTING, "25.0330,121.5654");
            // A new user searches at the same place.
            var device = new JSONClass();
            device["uuid"] = Game.Ask("/auth/uuid")["data"]["uuid"].Value;
            var session = Game.Ask("/auth/session", device)["data"]["session"].Value;
            var place = new JSONClass();
            place["lat"].AsDouble = 25.0331;
            place["lon"].AsDouble = 121.5655;
            Game.Ask("/pvpbattle/nearsearch", place, null, session);
            GameServer.Server.Requested += watch;
            try
            {
                BackHome();
                WaitAndTap("VSPlayerButton");
                WaitAndTap("practice_btn");
                WaitAndTap("near_btn");
                Assert.True(Game.RunUntil(() => { lock (sent) { return sent.Any(r => r.Item1 == "/pvpbattle/nearsearch"); } }, 20), "no /pvpbattle/nearsearch:\n" + Game.Texts);
                lock (sent)
                {
                    var search = sent.First(r => r.Item1 == "/pvpbattle/nearsearch").Item2;
                    Assert.Equal(25.0330, search["lat"].AsDouble, 4);
                    Assert.Equal(121.5654, search["lon"].AsDouble, 4);
                }
                Assert.True(Game.RunUntil(() => Game.Texts.Split('\n').Any(l => l.EndsWith("前登入") || l == "剛剛登入"), 20), "no near user's last login:\n" + Game.Texts);
                Assert.False(Game.Shows("天前登入"), Game.Texts);
                WaitAndTap("cancel_btn");
                Assert.True(Game.RunUntil(() => { lock (sent) { return sent.Any(r => r.Item1 == "/pvpbattle/nearsearchleave"); } }, 20), "no /pvpbattle/nearsearchleave");
            }
            finally
            {
                GameServer.Server.Requested -= watch;
                Game.Ask("/pvpbattle/nearsearchleave", null, null, session);
                Environment.SetEnvironmentVariable(LocationService.SETTING, location);
                BackHome();
            }
        }

        /// <summary>
        /// Back to the home screen as a player goes: an alert's button, a search's or deck select's
        /// cancel, a screen's back button, then the battle tab.
        /// </summary>
        private static void BackHome()
        {
            Assert.True(Game.RunUntil(() => {
                var names = Game.Names();
                if (names.Contains("VSCPUButton") && !names.Contains("SelectDeckViewFooter") && !names.Contains("back_btn")) { return true; }
                var step = names.FirstOrDefault(n => n.StartsWith("AlertButton_")) ?? (names.Contains("cancel_btn") ? "cancel_btn" : names.Contains("back_btn") ? "back_btn" : "TAB_PVP_BATTLE");
                Stage.Tap(step);
                Game.RunFor(1);
                return false;
            }, 30), "not back home:\n" + string.Join(", ", Stage.VisibleNames()));
        }

        /// <summary>
        /// Whether this device waits for the opponent's placed piece: the opponent has started its
        /// turn's input (PvPSequence's TURN_START_SYNC came) and not moved yet.
        /// </summary>
        internal static bool WaitsForTheOpponentsMove()
        {
            var play = PvP.Instance.PlayServer;
            if (play == null) { return false; }
            var listening = (System.Collections.IDictionary)typeof(PvPPlayConnection).GetField("listeningCmd", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(play);
            return listening.Contains(CommandType.PLACED_PIECE);
        }

        /// <summary>
        /// An event's battle started by both devices: each opens the event by its cell (as EventScreen), its
        /// start_btn and the deck select's select_btn; this device is then in the battle.
        /// </summary>
        internal static void StartEventBattle(OtherDevice other, string cell)
        {
            Game.ClosePopupsUntil("VSPlayerButton");
            EventScreen(cell);
            Game.TapThrough("start_btn", "select_btn");
            other.Tap("VSPlayerButton");
            Assert.True(other.Wait(() => other.Shows("EventCell"), 30), other.Log);
            other.Send("tap " + cell);
            other.Forget();
            other.Tap("start_btn");
            other.Tap("select_btn");
            Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestBattleTests.CurrentGame() != null, 60), "no battle:\n" + Game.Texts + "\n" + other.Log);
        }

        /// <summary>From a battle's result to the home: btn_top (tapped again while the result screen still takes
        /// no tap), the friend application after it answered no.</summary>
        internal static void LeaveTheResult()
        {
            Game.RunUntil(() => {
                var tap = new[] { "no_btn", "btn_top" }.FirstOrDefault(n => Game.Names().Contains(n)); if (tap != null) { Game.Tap(tap); Game.RunFor(1); }
                return !SceneManager.GetSceneByName("BattleMain").IsValid();
            }, 30);
            Game.StartAtHome();
        }

        /// <summary>
        /// Plays a battle between this device and the other to its end: this device's moves by a touch on its backstage
        /// card and a finger on the cell; the other's the same way through its input, the move its own AI would choose,
        /// worked out on this device's copy of the shared board. This device's put is choose's, else its own AI's; the
        /// battle must end within seconds (a paced device's moves take real time).
        /// </summary>
        internal static GameMaster PlayBothSides(OtherDevice other, Func<GameMaster, PlaceRsvCommand> choose = null, double seconds = 150)
        {
            GameMaster game = null;
            int tries = 0, moves = 0, sentTurn = -1;
            DateTime asked = DateTime.MinValue, sentAt = DateTime.MinValue;
            Assert.True(Game.RunUntil(() => {
                game = QuestBattleTests.CurrentGame() ?? game;
                if (BattleState.CurrentState is BattleEndState) { return true; }
                if (game == null) { return false; }
                var mine = BattleState.CurrentState as PlayersTurnState;
                var theirs = BattleState.CurrentState as OpponentsTurnState;
                var pass = Stage.VisibleNames().FirstOrDefault(n => n.StartsWith("AlertButton_"));
                if ((mine != null || theirs != null) && pass != null)
                {
                    // A side with no cell to go to: the turn's pass dialog, on either side's turn.
                    Stage.Tap(pass);
                    Game.RunFor(0.5);
                }
                else if (mine != null && mine.EnableInteraction)
                {
                    Assert.True(++tries <= 5, "five touches made no move at turn " + game.TurnCount);
                    var choice = choose != null ? choose(game) : Choose(game, game.PlayersRegion);
                    var card = PieceInteractionProxy.Instance.GetPieceInstance(choice.UqId);
                    Assert.True(card != null, "no touch area holds the backstage card " + choice.UqId);
                    TouchManager.Tap(card.gameObject);
                    Game.RunFor(0.2);
                    Input.SimulateTouch(Camera.main.WorldToScreenPoint(GameBoardView.Instance[choice.Col, choice.Row].transform.position), TouchPhase.Began);
                    Game.RunFor(0.5);
                    if (!mine.EnableInteraction) { moves++; tries = 0; }
                }
                else if (theirs != null)
                {
                    // The other device's turn. Its pass dialog (no cell to go to, as its own
                    // board has it) is tapped away.
                    if ((DateTime.UtcNow - asked).TotalSeconds > 1)
                    {
                        asked = DateTime.UtcNow;
                        var button = other.ShownStartingWith("AlertButton_");
                        if (button != null)
                        {
                            other.Send("tap " + button);
                            other.Forget();
                            return false;
                        }
                    }
                    // Its move (its card slot and the cell: the same board both sides) once it
                    // may move, i.e. this device waits for its placed piece; again when none
                    // came in 2 s.
                    if (!WaitsForTheOpponentsMove() || (sentTurn == game.TurnCount && (DateTime.UtcNow - sentAt).TotalSeconds < 2)) { return false; }
                    Assert.True(++tries <= 10, "the other device made no move at turn " + game.TurnCount + ":\n" + string.Join("\n", other.All.Where(l => !l.Contains("> touched")).Reverse().Take(60).Reverse()));
                    var choice = Choose(game, game.OpponentsRegion);
                    Assert.True(choice.Col >= 0 && choice.Row >= 0 && !string.IsNullOrEmpty(choice.UqId), "no move for the other device at turn " + game.TurnCount);
                    other.Send("wait 0.1");
                    other.Send("touch BackStagePiece" + OpponentsSlot(choice.UqId, tries));
                    other.Send("wait 0.2");
                    other.Send("tap " + GameBoardView.Instance[choice.Col, choice.Row].gameObject.name);
                    other.Forget();
                    sentTurn = game.TurnCount;
                    sentAt = DateTime.UtcNow;
                }
                else
                {
                    tries = 0;
                }
                return false;
            }, seconds), "the battle did not end: " + moves + " moves of this device, turn " + (game == null ? -1 : game.TurnCount) + " " + BattleState.CurrentState + "\n" + Game.Texts + "\n" + string.Join(", ", Stage.VisibleNames()) + "\nOTHER:\n" + string.Join("\n", other.All.Where(l => !l.Contains("> touched")).Reverse().Take(60).Reverse()));
            return game;
        }

        /// <summary>A move the game's own AI chooses for a side: the card's uqid, its column and row.</summary>
        internal static PlaceRsvCommand Choose(GameMaster game, Region region)
        {
            var choice = new PlaceRsvCommand();
            new LegacyAIWorker(game.Clone(), region, choice, false).DoWork();
            return choice;
        }

        /// <summary>
        /// The backstage slot (0-3) of the opponent's card: this device shows the opponent's pieces
        /// in the same slots, at the x of their slot; a card not found: each slot in turn.
        /// </summary>
        internal static int OpponentsSlot(string uqid, int tries)
        {
            var enemy = EnemyUI.Instance as EnemyUI;
            var piece = enemy == null ? null : enemy.GetBackStagePieceByUqID(uqid) as DisplayObject;
            if (piece == null || tries > 10) { return tries % 4; }
            var slots = (List<int>)typeof(EnemyUI).GetField("pieceX", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(enemy);
            return Enumerable.Range(0, slots.Count).OrderBy(i => Math.Abs(slots[i] - piece.x)).First();
        }

        /// <summary>
        /// An invitation reaches a device on its home after it started again from a PvP battle whose
        /// result it had not registered (its login carries the battle, whose status the home asks of the
        /// server first): the other device, this player's friend, hosted a friend battle against this
        /// player, who registered a loss; started again, it is led to that battle's result and back home,
        /// where this player's friend battle list invites it (its row, after the friends this player
        /// had), and it refuses.
        /// </summary>
        [Fact]
        public void Job4_AnInvitationReachesTheHomeOfADeviceStartedAgainAfterAPvPBattle()
        {
            Game.StartAtHome();
            var me = UserManager.Instance.Session.UserId.ToString();
            var users = new List<string>();
            var listed = new List<string>();
            Action<string, JSONNode> answered = (path, data) => {
                if (path == "/member/getuserdata") { lock (users) { users.Add(data["user_id"].Value); } }
                if (path == "/pvpbattle/friend") { lock (users) { listed = data["opponent"].Childs.Select(o => o["user_id"].Value).ToList(); } }
            };
            GameServer.Server.Replied += answered;
            var other = new OtherDevice(true);
            string friend = null;
            Func<string, string, JSONNode> data = (key, value) => { var node = new JSONClass(); node[key] = value; return node; };
            try
            {
                other.LogIn(90);
                Assert.True(Game.RunUntil(() => { lock (users) { friend = users.LastOrDefault(id => id != me); } return friend != null; }, 20), "no user data of the other device");
                var session = "sess-" + friend;
                Game.Ask("/friend/apply", data("user_id", friend));
                var applied = Game.Ask("/friend/requestlist", null, null, session)["data"]["request"].Childs.Last(r => r["user_id"].Value == me);
                Game.Ask("/friend/agree", data("friend_request_no", applied["friend_request_no"].Value), null, session);
                var start = data("pvp_type", "FL");
                start["opponent_user_id"] = me;
                var battle = Game.Ask("/pvpbattle/start", start, null, session)["data"]["pvp_battle_no"].Value;
                var lost = data("pvp_battle_no", battle);
                lost["result"] = "lose";
                Game.Ask("/pvpbattle/regist", lost);

                // Started again on its data: its home leads to the battle's result, then back home.
                var dataDir = other.DataDir;
                other.Dispose();
                other = new OtherDevice(true, dataDir);
                other.LogIn(90);
                other.Tap("AIBattleEnd");
                // (Tapped again while the result screen still takes no tap.)
                Assert.True(other.Wait(() => {
                    if (other.Shows("btn_top")) { other.Send("tap btn_top"); other.Forget(); }
                    return other.Shows("VSPlayerButton");
                }, 60), "the other device is not home:\n" + other.Log);

                // This player invites it from the friend battle list; it sees the invitation on its home.
                Game.ClosePopupsUntil("VSPlayerButton");
                foreach (var name in new[] { "VSPlayerButton", "practice_btn", "friend_btn", null })
                {
                    // The friend's row: the list holds the friends this player had before it.
                    string tap = name;
                    Assert.True(other.Wait(() => {
                        lock (users) { int row = listed.IndexOf(friend); tap = name ?? (row < 0 ? null : row == 0 ? "btn" : "btn " + (row + 1)); }
                        return tap != null && Game.Names().Contains(tap);
                    }, 30), "no " + (name ?? "row of the friend") + ":\n" + Game.Texts);
                    Game.Tap(tap);
                }
                Assert.True(other.Wait(() => other.Shows("yes_btn"), 30), "no invitation on the other device:\n" + other.Log);
                other.Tap("no_btn");
            }
            finally
            {
                GameServer.Server.Replied -= answered;
                other.Dispose();
                if (friend != null) { Game.Ask("/friend/delete", data("user_id", friend)); }
                // The refused invitation's failure view ("對戰準備 失敗") closed.
                if (Game.RunUntil(() => Game.Names().Contains("close_btn"), 10)) { Game.Tap("close_btn"); }
                BackHome();
            }
        }

        /// <summary>An event's screen (the colosseum's, the cup's), by its cell (the text of the time its battle term has left).</summary>
        private static void EventScreen(string cell)
        {
            WaitAndTap("VSPlayerButton");
            Assert.True(Game.RunUntil(() => Game.Shows(cell), 20), "no " + cell + ":\n" + Game.Texts);
            Game.Tap(cell);
        }

        /// <summary>
        /// A colosseum battle played by two devices: the winner's result shows its colosseum wins and the reward
        /// of the colosseum's list (battle/vsplayer's, by need_win_cnt) that they reach (its first win's), whose
        /// gold it is given; this device's colosseum screen then shows its wins at the reward it goes for next.
        /// </summary>
        [Fact]
        public void Job4_AColosseumWinShowsItsWinsAndTheRewardTheyReach()
        {
            Game.StartAtHome();
            var me = UserManager.Instance.Session.UserId.ToString();
            var users = new List<string>();
            Action<string, JSONNode> answered = (path, data) => { if (path == "/member/getuserdata") { lock (users) { users.Add(data["user_id"].Value); } } };
            GameServer.Server.Replied += answered;
            var area = Game.ServerData("/battle/vsplayer")["event"].Childs.Single(e => e["colosseum_id"] != null);
            var cell = "剩餘" + (long.Parse(area["schedule"][0]["to_time"].Value.Substring("@now+".Length)) / 86400000) + "天以上";
            Func<string, string, JSONNode> ask = (path, session) => Game.Ask(path, null, null, session)["data"];
            Func<IList<string>, string[], bool> has = (lines, seq) => Enumerable.Range(0, lines.Count).Any(i => seq.Select((s, j) => i + j < lines.Count && lines[i + j] == s).All(b => b));
            var other = new OtherDevice(false);
            try
            {
                other.LogIn(90);
                string theirs = null;
                Assert.True(Game.RunUntil(() => { lock (users) { theirs = users.LastOrDefault(id => id != me); } return theirs != null; }, 20), "no user data of the other device");
                var sessions = new[] { null, "sess-" + theirs };
                var wins = sessions.Select(s => ask("/battle/vsplayer", s)["event"].Childs.Single(e => e["colosseum_id"] != null)["win_cnt"].AsInt).ToArray();
                var gold = sessions.Select(s => ask("/member/getuserdata", s)["gold"].AsDouble).ToArray();
                StartEventBattle(other, cell);
                var winner = PlayBothSides(other).Battle.Result == BattleResult.WIN ? 0 : 1;
                wins[winner]++;
                var reward = area["reward"].Childs.Single(r => r["need_win_cnt"].AsInt == wins[winner]);
                Func<IList<string>> texts = () => winner == 0 ? Game.Texts.Split('\n') : other.All;
                foreach (var seq in new[] { new[] { "對戰結果", wins[winner].ToString() }, new[] { "對戰結果", reward["amount"].Value + "金幣", wins[winner].ToString() } })
                {
                    Assert.True(Game.RunUntil(() => {
                        if (has(texts(), seq)) { return true; }
                        if (winner == 1) { other.Send("tap resultHit"); other.Forget(); } else if (Game.Names().Contains("resultHit")) { Game.Tap("resultHit"); }
                        Game.RunFor(2);
                        return false;
                    }, 60), string.Join(" | ", seq) + ":\n" + string.Join("\n", texts().Reverse().Take(40).Reverse()));
                }
                Assert.Equal(gold[winner] + Game.ServerData("pvpbattle/regist")["reward"][0]["amount"].AsDouble + reward["amount"].AsDouble, ask("/member/getuserdata", sessions[winner])["gold"].AsDouble);
                LeaveTheResult();
                EventScreen(cell);
                var next = area["reward"].Childs.First(r => r["need_win_cnt"].AsInt > wins[0]);
                var progress = new[] { next["amount"].Value + "金幣", next["need_win_cnt"].Value, wins[0].ToString(), (next["need_win_cnt"].AsInt - wins[0]).ToString() };
                Assert.True(Game.RunUntil(() => has(Game.Texts.Split('\n'), progress), 15), string.Join(" | ", progress) + ":\n" + Game.Texts);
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
        /// A user's wins are its PvP battles won as the server registered them: after a quick match played by two
        /// devices, the loser's friend application shows the winner with the wins it had when they were matched,
        /// and the winner's profile (menu, player info) those wins and this one.
        /// </summary>
        [Fact]
        public void Job4_AfterAQuickMatchTheLosersFriendApplicationAndTheWinnersProfileShowItsWins()
        {
            Game.StartAtHome();
            var me = UserManager.Instance.Session.UserId.ToString();
            var users = new List<string>();
            Action<string, JSONNode> answered = (path, data) => { if (path == "/member/getuserdata") { lock (users) { users.Add(data["user_id"].Value); } } };
            GameServer.Server.Replied += answered;
            Func<IList<string>, string[], bool> has = (lines, seq) => Enumerable.Range(0, lines.Count).Any(i => seq.Select((s, j) => i + j < lines.Count && lines[i + j] == s).All(b => b));
            var other = new OtherDevice(false);
            try
            {
                other.LogIn(90);
                string theirs = null;
                Assert.True(Game.RunUntil(() => { lock (users) { theirs = users.LastOrDefault(id => id != me); } return theirs != null; }, 20), "no user data of the other device");
                var before = new[] { null, "sess-" + theirs }.Select(s => Game.Ask("/member/getuserdata", null, null, s)["data"]).ToArray();
                var taps = new[] { "VSPlayerButton", "practice_btn", "random_btn", "select_btn" };
                Game.ClosePopupsUntil("VSPlayerButton");
                Game.TapThrough(taps);
                foreach (var name in taps) { other.Tap(name); }
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestBattleTests.CurrentGame() != null, 60), "no battle:\n" + Game.Texts + "\n" + other.Log);
                var winner = PlayBothSides(other).Battle.Result == BattleResult.WIN ? 0 : 1;
                var won = before[winner];
                var applied = new[] { won["user_name"].Value, won["battle_won_count"].AsInt + "勝" };
                Func<int, IList<string>> texts = i => i == 0 ? Game.Texts.Split('\n') : other.All;

                // Both tap their results through to the home; the loser answers no to its friend application once it showed the winner's wins.
                var seen = false;
                Assert.True(Game.RunUntil(() => {
                    seen |= has(texts(1 - winner), applied);
                    var results = new[] { "btn_top", "expHit", "resultHit" };
                    var tap = (winner == 0 || seen ? new[] { "no_btn" } : new string[0]).Concat(results).FirstOrDefault(Stage.VisibleNames().Contains);
                    if (tap != null) { Stage.Tap(tap); Game.RunFor(1); }
                    tap = (winner == 1 || seen ? new[] { "no_btn" } : new string[0]).Concat(results).FirstOrDefault(other.Shows);
                    if (tap != null) { other.Send("tap " + tap); other.Forget(); }
                    return !SceneManager.GetSceneByName("BattleMain").IsValid() && Game.Names().Contains("VSPlayerButton") && other.Shows("VSPlayerButton");
                }, 90), "no friend application showing " + string.Join(" | ", applied) + ", or not home:\n" + string.Join("\n", texts(1 - winner).Reverse().Take(40).Reverse()));

                // The winner's profile (its name, comment and wins) once its user data is asked again: this game left a few
                // seconds and come back to, the other device started again.
                var profile = new[] { won["user_name"].Value, won["user_comment"].Value, (won["battle_won_count"].AsInt + 1).ToString() };
                int asked;
                lock (users) { asked = users.Count; }
                if (winner == 0)
                {
                    HostLoop.Broadcast("OnApplicationPause", true);
                    System.Threading.Thread.Sleep(4000);
                    HostLoop.Broadcast("OnApplicationPause", false);
                    Assert.True(Game.RunUntil(() => { lock (users) { return users.Count > asked; } }, 20), "no user data asked again");
                    WaitAndTap("TAB_MENU");
                    WaitAndTap("MenuCellLabel_UserInfo");
                }
                else
                {
                    var dataDir = other.DataDir;
                    other.Dispose();
                    other = new OtherDevice(false, dataDir);
                    other.LogIn(90);
                    other.Tap("TAB_MENU");
                    other.Tap("MenuCellLabel_UserInfo");
                }
                Assert.True(Game.RunUntil(() => has(texts(winner), profile), 20), string.Join(" | ", profile) + ":\n" + string.Join("\n", texts(winner).Reverse().Take(40).Reverse()));
                if (winner == 0) { WaitAndTap("back_btn"); WaitAndTap("TAB_PVP_BATTLE"); }
            }
            finally
            {
                GameServer.Server.Replied -= answered;
                other.Dispose();
                Game.LeaveBattle();
                Game.StartAtHome();
            }
        }

        [Fact]
        public void Job4_QuickMatchPlayedByTwoDevicesEndsWithEachSidesResult()
        {
            Game.StartAtHome();
            var regists = new List<JSONNode>();
            var answers = new List<JSONNode>();
            JSONNode started = null;
            Action<string, JSONNode> watch = (path, data) => { if (path == "/pvpbattle/regist") { lock (regists) { regists.Add(data); } } if (path == "/pvpbattle/start") { started = data; } };
            Action<string, JSONNode> answered = (path, data) => { if (path == "/pvpbattle/regist") { lock (answers) { answers.Add(data); } } };
            GameServer.Server.Requested += watch;
            GameServer.Server.Replied += answered;
            var gold = Game.Ask("/member/getuserdata")["data"]["gold"].AsDouble;
            var other = new OtherDevice(false);
            try
            {
                // The other device logs in and opens the quick match; this one searches first and
                // waits, the other finds it and hosts.
                other.LogIn(90);

                // This one picks its second deck.
                Game.ClosePopupsUntil("VSPlayerButton");
                foreach (var name in new[] { "VSPlayerButton", "practice_btn", "random_btn", "ArrowRight", "select_btn" })
                {
                    Assert.True(Game.RunUntil(() => Game.Names().Contains(name), 20), "no " + name + ":\n" + Game.Texts);
                    Game.Tap(name);
                    if (name == "ArrowRight") { Assert.True(Game.RunUntil(() => Game.Shows("編組02"), 10), Game.Texts); }
                }
                foreach (var name in new[] { "VSPlayerButton", "practice_btn", "random_btn", "select_btn" })
                {
                    other.Tap(name);
                }
                Assert.True(Game.RunUntil(() => SceneManager.GetSceneByName("BattleMain").IsValid() && QuestBattleTests.CurrentGame() != null, 60), "no battle:\n" + Game.Texts + "\n" + other.Log);
                var isHost = PvP.Instance.IsHost;
                // The battle is fought with the deck this side picked (the host starts it with each side's deck).
                Assert.True(Game.RunUntil(() => started != null, 20), "no battle started");
                Assert.Equal(2, started[isHost ? "owner_deck_no" : "opponent_deck_no"].AsInt);

                // A stamp of the other device (job 17): its palette's 4th stamp of the first page,
                // from its own set (the host's "owner" set of /pvpbattle/start, the guest's "opponent").
                var stamps = Game.ServerData("/pvpbattle/start")["stamp_set"][isHost ? "opponent" : "owner"][0]["stamp"];
                var opened = DateTime.MinValue;
                Assert.True(Game.RunUntil(() => {
                    if ((DateTime.UtcNow - opened).TotalSeconds > 2) { opened = DateTime.UtcNow; other.Send("touch chatHitArea"); }
                    return other.Shows("btn_3");
                }, 40), "the other device's stamp palette never opened:\n" + other.Log);
                other.Tap("btn_3");

                var game = PlayBothSides(other);
                Assert.Contains(game.BattleRecords.BattleStamps, r => r.StampId == stamps[3]["stamp_id"].Value);

                // This side's result is what the HP left give; each side registers its own, the
                // other side the opposite.
                Assert.True(Game.RunUntil(() => { lock (regists) { return regists.Select(r => r["result"].Value).Distinct().Count() == 2; } }, 60), "regists: " + regists.Count + "\n" + other.Log);
                List<JSONNode> sent;
                lock (regists) { sent = regists.ToList(); }
                // Both screens show the result.
                Assert.True(Game.RunUntil(() => Game.Shows("對戰結果") && other.All.Any(l => l.Contains("對戰結果")), 30), "no result screen:\n" + Game.Texts + "\n" + other.Log);
                // (The decks differ: the side that kept more of its HP wins.)
                var mineLeft = (float)game.PlayersDeck.CurrentHP / game.PlayersDeck.TotalHP;
                var theirsLeft = (float)game.OpponentsDeck.CurrentHP / game.OpponentsDeck.TotalHP;
                var won = mineLeft > theirsLeft;
                if (Math.Abs(mineLeft - theirsLeft) > 0.0001f)
                {
                    Assert.Equal(won ? BattleResult.WIN : BattleResult.LOSE, game.Battle.Result);
                }
                // Both tell the same battle and HP left (as the host sees them); the host's result is
                // a win when it kept more, the guest's the opposite.
                Assert.All(sent, r => {
                    Assert.Equal(game.Battle.BattleNO, r["pvp_battle_no"].Value);
                    Assert.Equal(sent[0]["owner_hp_remain"].AsInt, r["owner_hp_remain"].AsInt);
                    Assert.Equal(sent[0]["opponent_hp_remain"].AsInt, r["opponent_hp_remain"].AsInt);
                });
                Assert.Equal(new List<string> { "lose", "win" }, sent.Select(r => r["result"].Value).Distinct().OrderBy(r => r).ToList());
                var mineSent = sent.Last(r => r["result"].Value == (game.Battle.Result == BattleResult.WIN ? "win" : "lose"));
                Assert.Equal(Math.Max(0, game.PlayersDeck.CurrentHP), mineSent[isHost ? "owner_hp_remain" : "opponent_hp_remain"].AsInt);
                Assert.Equal(Math.Max(0, game.OpponentsDeck.CurrentHP), mineSent[isHost ? "opponent_hp_remain" : "owner_hp_remain"].AsInt);
                // Each side is answered its own result, and this side's reward of gold is kept.
                Assert.True(Game.RunUntil(() => { lock (answers) { return answers.Count == 2; } }, 20), "regist answers: " + answers.Count);
                Assert.Equal(new List<string> { "lose", "win" }, answers.Select(r => r["status"].Value).OrderBy(r => r).ToList());
                var mine = answers.First(r => r["status"].Value == mineSent["result"].Value);
                Assert.Equal(gold + mine["reward"][0]["amount"].AsDouble, Game.Ask("/member/getuserdata")["data"]["gold"].AsDouble);

                // The result screen's button leaves the battle.
                Assert.True(Game.RunUntil(() => Stage.VisibleNames().Contains("btn_top"), 20), "no btn_top on the result screen:\n" + string.Join(", ", Stage.VisibleNames()));
                // (Tapped again while the result screen still takes no tap; the friend application after it answered no.)
                Assert.True(Game.RunUntil(() => {
                    var tap = new[] { "no_btn", "btn_top" }.FirstOrDefault(Stage.VisibleNames().Contains); if (tap != null) { Stage.Tap(tap); Game.RunFor(1); }
                    return !SceneManager.GetSceneByName("BattleMain").IsValid();
                }, 30), "the result screen was not left");
            }
            finally
            {
                GameServer.Server.Requested -= watch;
                GameServer.Server.Replied -= answered;
                other.Dispose();
                // Back to Main and home, also when the test stopped inside the battle.
                if (SceneManager.GetSceneByName("BattleMain").IsValid())
                {
                    Game.RunUntil(() => {
                        var tap = new[] { "no_btn", "btn_top" }.FirstOrDefault(Stage.VisibleNames().Contains); if (tap != null) { Stage.Tap(tap); Game.RunFor(1); }
                        return !SceneManager.GetSceneByName("BattleMain").IsValid();
                    }, 30);
                }
                Game.LeaveBattle();
                Game.RunUntil(() => Stage.VisibleNames().Contains("TAB_PVP_BATTLE"), 30);
            }
            Game.Tap("TAB_PVP_BATTLE");
            Assert.True(Game.RunUntil(() => Game.Names().Contains("VSCPUButton"), 20), "not back home:\n" + string.Join(", ", Game.Names()));
        }
    }
}
