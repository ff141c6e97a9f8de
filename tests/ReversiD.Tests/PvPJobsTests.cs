using System;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Services;
using SimpleJSON;
using Xunit;

namespace ReversiD.Tests
{
    // Jobs 4, 5 and 15: player-against-player battles, custom battle rooms, first play and tutorials.
    // The PvP tab's screens (VsPlayerTopViewHeader) wait on the uniSWF stand-in's blank clip sizes
    // (StitchedFrameView), so these tests go through the classes those screens call.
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
            var device = Call<ImmutableSessionModel>((ok, ng) =>
            {
                var api = new UuidAPI();
                api.RegisterCallback((s, m) => ok(m), (s, e) => ng(e));
                api.Send(null, null, null);
            });
            return Call<ImmutableSessionModel>((ok, ng) =>
            {
                var api = new SessionAPI();
                api.RegisterCallback((s, m) => ok(m), (s, e) => ng(e));
                api.Send(device.UUID, device.Salt, null);
            });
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
            var me = UserManager.Instance.Session;
            var rival = SignUpAnotherPlayer();
            Assert.NotEqual(me.UserId, rival.UserId);

            // Both search; each is given the other, and the socket server to play on.
            var first = QuickSearch(me, null);
            Assert.Null(first.Item1);
            var rivalFound = QuickSearch(rival, null).Item1;
            var meFound = QuickSearch(me, first.Item2).Item1;
            Assert.Equal(me.UserId, rivalFound.UserId);
            Assert.Equal(rival.UserId, meFound.UserId);
            Assert.StartsWith("ws://127.0.0.1", meFound.PlayServer);

            // The host makes the room, the guest enters it, and a placed piece goes across.
            var host = new PvPPlayConnection("HOST");
            var guest = new PvPPlayConnection("GUEST");
            host.Connect(meFound.PlayServer, me.Session, me.UserId);
            guest.Connect(rivalFound.PlayServer, rival.Session, rival.UserId);
            Assert.True(Game.RunUntil(() => host.AuthSucceed && guest.AuthSucceed, 20), "auth: " + host.DebugMessage + " / " + guest.DebugMessage + " " + meFound.PlayServer);
            host.CreateRoom(rival.UserId.ToString(), PvPReadyType.QU.ToString(), "1", null);
            Assert.True(Game.RunUntil(() => host.EnteredRoomAsHost, 20), "no room: " + host.State);
            guest.EnterRoom(host.RoomId);
            Assert.True(Game.RunUntil(() => guest.EnteredRoomAsGuest, 20), "not entered: " + guest.State);
            Assert.Equal(me.UserId, guest.OpponentId);

            JSONNode received = null;
            guest.ListenOneShot(CommandType.PLACED_PIECE, node => received = node);
            var move = new JSONClass();
            move["x"].AsInt = 3;
            move["y"].AsInt = 5;
            host.Game(CommandType.PLACED_PIECE, move);
            Assert.True(Game.RunUntil(() => received != null, 20), "the move never arrived");
            Assert.Equal(3, received["x"].AsInt);
            Assert.Equal(5, received["y"].AsInt);
            host.Destroy();
            guest.Destroy();
        }

        [Fact]
        public void Job5_CustomBattleRoomFoundByIdJoinedAndRanked()
        {
            Game.StartAtHome();
            var session = UserManager.Instance.Session;
            const string roomId = "cb4242";
            var found = Call<CustomBattleSearchListModel>((ok, ng) =>
            {
                var api = new CustomBattleSearchIdAPI(session);
                api.RegisterCallback((s, m) => ok(m), (s, e) => ng(e));
                api.Send(roomId);
            });
            CustomBattleSearchModel room = null;
            foreach (CustomBattleSearchModel r in found) { room = r; }
            Assert.NotNull(room);
            Assert.Equal(roomId, room.BattleArea.Id);

            Call<ImmutableDistRewardsModel>((ok, ng) =>
            {
                var api = new CustomBattleJoinAPI(session);
                api.RegisterCallback((s, m) => ok(m), (s, e) => ng(e));
                api.Send(room.BattleArea.Id, null, BattleSearchType.ID);
            });
            var ranking = Call<CustomBattleRankingListModel>((ok, ng) =>
            {
                var api = new CustomBattleRankingAPI(session);
                api.RegisterCallback((s, m) => ok(m), (s, e) => ng(e));
                api.Send(room.BattleArea.Id);
            });
            int rows = 0;
            foreach (CustomBattleRankingModel r in ranking) { rows++; }
            Assert.Equal(Game.ServerData("/custombattle/ranking")["ranking"].Count, rows);
        }

        [Fact]
        public void Job15_FirstPlayStepsAndTutorialProgressAreRecorded()
        {
            Game.StartAtHome();
            var logged = Call<JSONNode>((ok, ng) => FirstPlayHelper.Log(FirstPlayLogId.INTRO_END, ok, ng));
            Assert.Equal((int)FirstPlayLogId.INTRO_END, logged["log_id"].AsInt);

            var progress = Call<ImmutableTutorialProgressModel>((ok, ng) =>
                UserManager.Instance.ProgressTutorialStatus(TutorialStatusBit.DECK_AUTO, "1", ok, ng));
            Assert.Equal(progress.TutorialStatus, UserManager.Instance.User.TutorialStatus);

            var areas = Call<BattleAreaListModel>((ok, ng) =>
            {
                var api = new FirstPlayListAPI(UserManager.Instance.Session);
                api.RegisterCallback((s, m) => ok(m), (s, e) => ng(e));
                api.Send();
            });
            Assert.Equal(Game.ServerData("/battle/firstplaylist")["area_count"].AsInt, areas.MaxAreaCount);
        }
            [Fact]
        public void Job17_StampsOfTheBattleStartAreTheOnesOfferedInBattle()
        {
            Game.StartAtHome();
            // The stamp set as the host sends it to the guest at the start of a PvP battle
            // (PvP.StartBattle -> BattleInfo message -> SetAvailableStamp).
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
