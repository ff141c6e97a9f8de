using System;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Services;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests
{
    // Jobs 4 and 5: player-against-player battles, custom battle rooms (jobs 15 and 17: FirstPlayAndChatTests).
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
            string uuid = PlayerPrefs.GetString(ImmutableSessionModel.UUID_KEY, null);
            string salt = PlayerPrefs.GetString(ImmutableSessionModel.SALT_KEY, null);
            var rival = SignUpAnotherPlayer();
            // The rival's sign-up saved its device; this device keeps its own account.
            if (uuid != null)
            {
                PlayerPrefs.SetString(ImmutableSessionModel.UUID_KEY, uuid);
                PlayerPrefs.SetString(ImmutableSessionModel.SALT_KEY, salt);
                PlayerPrefs.Save();
            }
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
    }
}
