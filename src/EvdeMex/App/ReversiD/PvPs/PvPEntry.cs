using System;
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Battles.Views;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Main.Models;
using UnityEngine;

namespace EvdeMex.App.ReversiD.PvPs
{
    /// <summary>
    /// The entry into a PvP battle, the counterpart of QuestEntry, made by the battle scene when
    /// it starts. The main scene has handed over the match (MainBattleBridge.SetBattleInfo fills
    /// PvP.Instance: the play connection, both decks, who hosts) and the board decided while
    /// getting ready (the environment's wave 1).
    /// <see cref="Run"/>, at the start-up: both decks are stored in DeckRegistry, and the host
    /// registers the battle with the server (/pvpbattle/start), which gives its number, the win
    /// counts, rankings, teams and the stamps of the battle.
    /// <see cref="Start"/>, once the game master is made: the host gives the battle its number,
    /// then the two sides exchange the decks and initiative (PvP.PrepareBattle) and the battle's
    /// number, stamps and teams (PvP.StartBattle) over the socket; the battle is recorded from there,
    /// its status polled and the opponent's presence watched, and it opens on the start view of both
    /// players (PvPStartFactory).
    /// </summary>
    public static class PvPEntry
    {
        /// <summary>
        /// The battle number the server gave the host at /pvpbattle/start; null before it answered
        /// and on the guest, who receives it from the host.
        /// </summary>
        public static string BattleNo { get; private set; }

        /// <summary>
        /// The start model of the last /pvpbattle/start answer.
        /// </summary>
        public static ImmutablePvPBattleStartModel StartModel { get; private set; }

        /// <summary>
        /// True when the battle scene has to make the entry: a match handed over whose decks are
        /// not stored yet.
        /// </summary>
        public static bool IsRequired
        {
            get
            {
                return PvP.Instance.PlayersDeck != null && PvP.Instance.OpponentsDeck != null && !DeckRegistry.Instance.HasEnemyDecks;
            }
        }

        /// <summary>
        /// Stores both decks, shuffled, for the one wave of the match (the guest's are replaced by
        /// the host's order in PvP.PrepareBattle); the host then registers the battle with the
        /// server. <paramref name="onError"/> gets the message when the server refuses it.
        /// </summary>
        public static IEnumerator Run(IBattleEnv env, Action<string> onError)
        {
            var pvp = PvP.Instance;
            BattleNo = null;
            StartModel = null;

            var rgen = new StandardRandomSeedGenFactory().Create();
            DeckRegistry.Instance.RegisterPlayersDecks(1, pvp.PlayersDeck, true, rgen);
            DeckRegistry.Instance.RegisterEnemyDecks(pvp.OpponentsDeck, true, rgen);

            if (!pvp.IsHost)
            {
                yield break;
            }

            int boardId;
            int.TryParse(env.GetEnvByWaveId(1).BoardId, out boardId);
            int roomId = 0;
            if (pvp.PlayServer != null)
            {
                int.TryParse(pvp.PlayServer.RoomId, out roomId);
            }
            int opponentId;
            int.TryParse(pvp.OpponentID, out opponentId);

            var done = false;
            string error = null;
            APIProxy.API_PvPStart(pvp.PvPTypeDetail, boardId, roomId, opponentId, pvp.MatchingTimeSeconds, pvp.PlayersDeck, pvp.PvPEventBattleId,
                (api, model) =>
                {
                    StartModel = model;
                    BattleNo = model.BattleNo;
                    pvp.SetCupBattleInfo(model.OwnerContinuousWinCount, model.OpponentContinuousWinCount, model.OwnerRanking, model.OpponentRanking);
                    pvp.SetBWBattleInfo(model.BWOwnerTeam, model.BWOpponentTeam, model.BlackTeamName, model.WhiteTeamName);
                    if (model.StampNode != null)
                    {
                        env.SetAvailableStamp(model.StampNode, true);
                    }
                    done = true;
                },
                (api, apiError) =>
                {
                    error = apiError == null || string.IsNullOrEmpty(apiError.Message) ? "無法開始對戰。" : apiError.Message;
                    done = true;
                });
            while (!done) yield return null;

            if (error != null)
            {
                Debug.LogWarning("PvPEntry: /pvpbattle/start failed: " + error);
                DeckRegistry.Instance.Destroy();
                if (onError != null) onError(error);
            }
        }

        /// <summary>
        /// Runs after the game master of the match is made (BattleMain.GameStart): the host's
        /// battle number, the exchange with the opponent, the battle's record and the status check.
        /// <paramref name="onError"/> gets a message when the opponent left before the battle or
        /// the battle can't go on.
        /// </summary>
        public static IEnumerator Start(GameMaster gameMaster, BattleSnapShoot snapshoot, Action<string> onError)
        {
            var pvp = PvP.Instance;
            if (pvp.IsHost && !string.IsNullOrEmpty(BattleNo))
            {
                gameMaster.Battle.Start(BattleNo);
            }

            if (!pvp.IsOpponentNPC && pvp.PlayServer != null)
            {
                string left = null;
                yield return pvp.PrepareBattle(gameMaster, snapshoot, message => left = message);
                if (left != null)
                {
                    if (onError != null) onError(left);
                    yield break;
                }

                var leftBeforeStart = false;
                yield return pvp.StartBattle(gameMaster, snapshoot, () => leftBeforeStart = true);
                if (leftBeforeStart || PvP.Instance != pvp)
                {
                    if (onError != null) onError("バトルが始まる前に相手が離脱しました。");
                    yield break;
                }
            }

            // This battle is the user's current PvP battle from now on, as the battle status (and
            // its no-game notice shown once) and a recovery read it.
            UserManager.Instance.ChangePvPBattleNo(gameMaster.Battle.BattleNO);

            if (gameMaster.BattleRecords != null && gameMaster.BattleRecords.Start == null)
            {
                gameMaster.BattleRecords.InitializePvP(gameMaster, new BattleRecordInfo
                {
                    IsHost = pvp.IsHost,
                    IsOpponentNPC = pvp.IsOpponentNPC,
                    OpponentID = pvp.OpponentID,
                    PlayerID = pvp.PlayerID,
                    BattleID = gameMaster.Battle.BattleNO,
                }, Battles.Environment.BattleEnvironment.Instance.GetEnvByWaveId(1).BoardId);
                gameMaster.BattleRecords.SetStartTime();
            }

            // From here the opponent's presence is asked of the play server (OpponentLiveStatus) in place of the heartbeat.
            if (!pvp.IsOpponentNPC && pvp.PlayServer != null)
            {
                pvp.PlayServer.SwitchPvPConnectionMethod();
            }
            pvp.StartPvPStatusCheck(gameMaster.Battle, onError);

            // Both players face to face (PvPStartFactory): names, tribes, classes, and what the
            // exchange gave, win streaks, rankings and BW teams.
            if (!LinkageSWF.IsLoadedSwf(LinkageSWF.BATTLE_PVP_START))
            {
                yield return LinkageSWF.LoadSwfs(LinkageSWF.BATTLE_PVP_START);
            }
            var view = PvPStartFactory.CreatePvPStartView();
            yield return view.Build(gameMaster.PlayersDeck.Leader.Tribe, gameMaster.OpponentsDeck.Leader.Tribe, pvp.PlayerName, pvp.OpponentName,
                UserManager.Instance.User.IsOfficial, false, null, null, pvp.PvPType, pvp.PlayerClassMatchID, pvp.OpponentClassMatchID,
                pvp.IsHost ? pvp.HostContinuousWinCount : pvp.GuestContinuousWinCount, pvp.IsHost ? pvp.HostRanking : pvp.GuestRanking,
                pvp.IsHost ? pvp.GuestContinuousWinCount : pvp.HostContinuousWinCount, pvp.IsHost ? pvp.GuestRanking : pvp.HostRanking,
                pvp.PlayerClassRankId, pvp.OpponentClassRankId, pvp.BWOwnerTeam, pvp.BWOpponentTeam);
            yield return view.Show();
            view.Destroy();
        }

        public static void Clear()
        {
            BattleNo = null;
            StartModel = null;
        }
    }
}
