/*
 * Keeps the state of one player-versus-player match in a single process-wide instance and runs the
 * handshake with the other side over a play connection. Initialize fills in the match data and
 * subscribes to the opponent-disconnect event. The PrepareBattle and StartBattle coroutines then
 * have the host send the shuffled decks, board and start data while the guest waits to receive and
 * apply them; turns are relayed afterwards through Game_TurnOwner and Game_Opponent. The instance
 * can be serialized with Newtonsoft and restored through Replace and SetPlayServerForRecovery.
 * Destroy releases the connection and status polling and clears the instance, which waiting
 * coroutines test so they can stop early.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Core.Models;
using EvdeMex.App.ReversiD.Battles.Environment;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Battles.Models;
using EvdeMex.App.ReversiD.Battles.Models.ClassMatch;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Services;
using Newtonsoft.Json;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.PvPs
{
    public class PvP
    {

        /// <summary>
        /// Backing field for Instance; Destroy and a failed check in StartBattle set it to null,
        /// which the coroutines treat as a signal to stop.
        /// </summary>
        private static PvP instance;
        /// <summary>
        /// Created lazily by StartPvPStatusCheck and reused on later starts.
        /// </summary>
        private PvPStatusChecker _statusChecker;
        private ClassMatchRegistProxy _classMatchRegistProxy;
        /// <summary>
        /// Serialized even though private, so a restored instance still knows the opponent already
        /// left.
        /// </summary>
        [JsonProperty]
        private bool _isOpponentDisconnected;

        private PvP()
        {
            // Starts with an empty rather than null opponent id until Initialize sets it.
            OpponentID = string.Empty;
        }

        /// <summary>
        /// Self以外から生成することは通信復帰時のみ<br />
        /// その為、<see cref="pvNPCConnection"/>を始め、ネットワーク復帰に不要なフィールドはnullのままになっている
        /// </summary>

        [JsonConstructor]
        public PvP(
            bool isHost,
            PvPPlayConnection playServer,
            string playerID,
            string opponentID,
            string playerName,
            string opponentName,
            PvPType pvPType,
            PvPReadyType pvPTypeDetail,
            double matchingTimeSeconds,
            bool isOpponentNPC,
            bool isOpponentDisconnected,
            string colosseumId,
            ImmutableBonusListModel allBonusList,
            bool isCupLastDay,
            ClassMatchRegistProxy classMatchRegistProxy,
            string playerClassRankId,
            string opponentClassRankId,
            BWMatchTeam bwOwnerTeam,
            BWMatchTeam bwOpponentTeam,
            string blackTeamName,
            string whiteTeamName,
            string pvPGroup,
            int bWNumber)
        {
            IsHost = isHost;
            PlayServer = playServer;
            PlayerID = playerID;
            OpponentID = opponentID;
            PlayerName = playerName;
            OpponentName = opponentName;
            PvPType = pvPType;
            PvPTypeDetail = pvPTypeDetail;
            MatchingTimeSeconds = matchingTimeSeconds;
            IsOpponentNPC = isOpponentNPC;
            _isOpponentDisconnected = isOpponentDisconnected;
            PvPEventBattleId = colosseumId;
            AllBonusList = allBonusList;
            IsCupLastDay = isCupLastDay;
            _classMatchRegistProxy = classMatchRegistProxy;
            PlayerClassRankId = playerClassRankId;
            OpponentClassRankId = opponentClassRankId;
            BWOwnerTeam = bwOwnerTeam;
            BWOpponentTeam = bwOpponentTeam;
            BlackTeamName = blackTeamName;
            WhiteTeamName = whiteTeamName;
            PvPGroup = pvPGroup;
            BWNumber = bWNumber;
        }

        public static PvP Instance
        {
            get
            {
                // Lazily creates an empty instance, so after Destroy the next access gets a fresh,
                // uninitialized object.
                if (instance == null)
                {
                    instance = new PvP();
                }
                return instance;
            }
        }

        /// <summary>
        /// Swaps in an externally built instance, such as one deserialized for recovery, without
        /// calling Initialize.
        /// </summary>
        public static void Replace(PvP pvp)
        {
            instance = pvp;
        }

        public bool IsHost { get; private set; }
        /// <summary>
        /// Not serialized, so a restored instance needs SetPlayServerForRecovery before any message
        /// can be sent.
        /// </summary>
        [JsonIgnore]
        public PvPPlayConnection PlayServer { get; private set; }

        public string PlayerID { get; private set; }
        public string OpponentID { get; private set; }

        public string PlayerName { get; private set; }
        public string OpponentName { get; private set; }

        public string PlayerClassMatchID { get; private set; }
        public string OpponentClassMatchID { get; private set; }

        public PvPType PvPType { get; private set; }
        public PvPReadyType PvPTypeDetail { get; private set; }

        public double MatchingTimeSeconds { get; private set; }

        public bool IsOpponentNPC { get; private set; }
        public string NPCDeckToken { get; private set; }

        public string PvPEventBattleId { get; private set; }

        public int HostContinuousWinCount { get; private set; }
        public int GuestContinuousWinCount { get; private set; }
        public int HostRanking { get; private set; }
        public int GuestRanking { get; private set; }

        public bool IsCupLastDay { get; private set; }

        public BWMatchTeam BWOwnerTeam { get; private set; }
        public BWMatchTeam BWOpponentTeam { get; private set; }
        public int BWNumber { get; private set; }
        public string BlackTeamName { get; private set; }
        public string WhiteTeamName { get; private set; }
        public string PvPGroup { get; private set; }

        [JsonIgnore]
        public IDeck PlayersDeck { get; set; }
        [JsonIgnore]
        public IDeck OpponentsDeck { get; set; }
        /// <summary>
        /// These three read straight through OpponentsDeck and need it to be set first; the
        /// deserializing constructor leaves it null.
        /// </summary>
        [JsonIgnore]
        public int Opponent_DeckNO
        {
            get { return OpponentsDeck.Id; }
        }
        [JsonIgnore]
        public int Opponent_TotalHP
        {
            get { return OpponentsDeck.TotalHP; }
        }
        [JsonIgnore]
        public int Opponent_TotalATK
        {
            get { return OpponentsDeck.TotalATK; }
        }
        [JsonIgnore]
        public JSONNode ShuffledDeck_Host { get; set; }
        [JsonIgnore]
        public JSONNode ShuffledDeck_Guest { get; set; }
        [JsonIgnore]
        private PvNPCConnection pvNPCConnection { get; set; }
        [JsonIgnore]
        public ClassMatchRegistProxy ClassMatchRegistProxy { get { return _classMatchRegistProxy; } }
        /// <summary>
        /// Replaces any earlier proxy and records the result on its class-match data straight away.
        /// </summary>
        public void SetClassMatch(ClassMatchVO classMatchVO, BattleResult result)
        {
            _classMatchRegistProxy = new ClassMatchRegistProxy(classMatchVO);
            _classMatchRegistProxy.ClassMatch.SetResult(result);
        }
        [JsonIgnore]
        public string ClassMatch_Before { get { return _classMatchRegistProxy != null ? _classMatchRegistProxy.ClassMatch_Before : null; } }
        [JsonIgnore]
        public JSONNode ClassMatch_Before_JSON
        {
            get
            {
                // Parsed again on every access; null when the stored text is null or empty. The
                // other _JSON properties below follow the same rule.
                return String.IsNullOrEmpty(ClassMatch_Before) ? null : JSON.Parse(ClassMatch_Before);
            }
        }
        [JsonIgnore]
        public string ClassMatch_After { get { return _classMatchRegistProxy != null ? _classMatchRegistProxy.ClassMatch_After : null; } }
        [JsonIgnore]
        public JSONNode ClassMatch_After_JSON
        {
            get
            {
                return String.IsNullOrEmpty(ClassMatch_After) ? null : JSON.Parse(ClassMatch_After);
            }
        }

        /// <summary>
        /// These raw strings are serialized, while their parsed JSON views are not.
        /// </summary>
        public string Colosseum { get; set; }
        [JsonIgnore]
        public JSONNode Colosseum_JSON
        {
            get { return String.IsNullOrEmpty(Colosseum) ? null : JSON.Parse(Colosseum); }
        }
        public string Cup { get; set; }
        [JsonIgnore]
        public JSONNode Cup_JSON
        {
            get { return String.IsNullOrEmpty(Cup) ? null : JSON.Parse(Cup); }
        }
        public string BW { get; set; }
        [JsonIgnore]
        public JSONNode BW_JSON
        {
            get { return string.IsNullOrEmpty(BW) ? null : JSON.Parse(BW); }
        }

        public string CB { get; set; }
        [JsonIgnore]
        public JSONNode CB_JSON
        {
            get { return string.IsNullOrEmpty(CB) ? null : JSON.Parse(CB); }
        }

        [JsonIgnore]
        public ImmutableBonusListModel AllBonusList { get; private set; }
        [JsonIgnore]
        public string OwnerTrialDeckId { get; private set; }
        [JsonIgnore]
        public string OpponentTrialDeckId { get; private set; }
        [JsonIgnore]
        public string TargetDate { get; private set; }
        [JsonIgnore]
        public string TargetSeason { get; private set; }

        public string PlayerClassRankId { get; private set; }
        public string OpponentClassRankId { get; private set; }
        

        /// <summary>
        /// Must run before the battle coroutines, because they use PlayServer and the decks set
        /// here; play must be non-null, since its disconnect event is subscribed below.
        /// </summary>
        public void Initialize(
            bool isHost,
            PvPPlayConnection play,
            string playerID,
            string opponentID,
            string playerName,
            string opponentName,
            string playerClassMatchId,
            string opponentClassMatchId,
            IDeck playersDeck,
            IDeck opponentDeck,
            PvPReadyType pvpType,
            double matchingTimeSeconds,
            bool isOpponentNPC,
            string npcDeckToken,
            string pvpEventBattleId,
            ImmutableBonusListModel allBonusList,
            bool isCupLastDay,
            string ownerTrialDeckId,
            string opponentTrialDeckId,
            string targetSeason,
            string targetDate,
            string playerClassRankId,
            string opponentClassRankId,
            int bwNumber,
            string pvPGroup
        )
        {
            IsHost = isHost;
            PlayServer = play;
            PlayerID = playerID;
            OpponentID = opponentID;
            PlayerName = playerName;
            OpponentName = opponentName;
            PlayerClassMatchID = playerClassMatchId;
            OpponentClassMatchID = opponentClassMatchId;
            PlayersDeck = playersDeck;
            OpponentsDeck = opponentDeck;
            PvPTypeDetail = pvpType;
            // Maps the detailed ready type onto the broader match type: for example, CP gives CUP,
            // and any value not listed falls to UNKNOWN.
            PvPType = (pvpType == PvPReadyType.FD
                || pvpType == PvPReadyType.FL
                || pvpType == PvPReadyType.FN
                || pvpType == PvPReadyType.QU) ? PvPType.VS_FRIEND
                        : pvpType == PvPReadyType.CM ? PvPType.CLASS_MATCH
                            : pvpType == PvPReadyType.CS ? PvPType.COLOSSEUM
                                : pvpType == PvPReadyType.CP ? PvPType.CUP
                                    : pvpType == PvPReadyType.BW ? PvPType.BW
                                        : pvpType == PvPReadyType.CB ? PvPType.CHALLENGERS_BATTLE : PvPType.UNKNOWN;
            MatchingTimeSeconds = matchingTimeSeconds;
            IsOpponentNPC = isOpponentNPC;
            NPCDeckToken = npcDeckToken;
            PvPEventBattleId = pvpEventBattleId;
            // The NPC connection exists only for a known match type against an NPC, so Suspend
            // does nothing in every other case.
            if (PvPType != PvPType.UNKNOWN && IsOpponentNPC)
            {
                pvNPCConnection = new PvNPCConnection();
            }
            AllBonusList = allBonusList;
            IsCupLastDay = isCupLastDay;

            OwnerTrialDeckId = ownerTrialDeckId;
            OpponentTrialDeckId = opponentTrialDeckId;

            // Each call adds one more subscription; Destroy removes it again.
            PlayServer.DisconnectOpponentHandler += OnDisconnectOpponent;

            TargetSeason = targetSeason;
            TargetDate = targetDate;

            PlayerClassRankId = playerClassRankId;
            OpponentClassRankId = opponentClassRankId;

            BWNumber = bwNumber;
            PvPGroup = pvPGroup;
        }

        public void SetPvPType(string s)
        {
            // A null or empty string keeps the current type.
            if (string.IsNullOrEmpty(s))
            {
                return;
            }
            PvPType = ConvertPvPType(s);
        }

        /// <summary>
        /// The string form maps fewer codes than Initialize: "CP", for example, is not listed and
        /// so falls through to VS_FRIEND.
        /// </summary>
        private PvPType ConvertPvPType(string type)
        {
            switch (type)
            {
                case "FD":
                case "FL":
                case "FN":
                case "QU":
                    return PvPType.VS_FRIEND;
                case "CM":
                    return PvPType.CLASS_MATCH;
                case "CS":
                    return PvPType.COLOSSEUM;
                case "UNKNOWN":
                    return PvPType.UNKNOWN;
            }
            // Every string not listed, including an unknown code, yields VS_FRIEND.
            return PvPType.VS_FRIEND;
        }

        public void SetPvPType(PvPType t)
        {
            PvPType = t;
        }

        public override string ToString()
        {
            return string.Format(
                "----------- PvP ---------------\n\tisHost: {0}\n\tplayerID: {1}\n\topponentID: {2}\n\tpvpType: {3}\n\tpvpTypeDetail: {4}\n\t<<<<<<< playersDeck >>>>>>>\n\t{5}\n\t<<<<<<< opponentDeck >>>>>>>\n\t{6}",
                IsHost,
                PlayerID,
                OpponentID,
                PvPType,
                PvPTypeDetail,
                PlayersDeck,
                OpponentsDeck);
        }

        public void SetPlayServerForRecovery(PvPPlayConnection play)
        {
            PlayServer = play;
        }

        /// <summary>
        /// Null against an NPC opponent; otherwise true once a disconnect event has arrived.
        /// </summary>
        public bool? OpponentConnectionResult
        {
            get
            {
                if (IsOpponentNPC)
                {
                    return null;
                }
                return _isOpponentDisconnected;
            }
        }

        /// <summary>
        /// Raised by the play connection; the flag it sets is what the guest branches of
        /// PrepareBattle and StartBattle check after waiting.
        /// </summary>
        public void OnDisconnectOpponent(object sender, DisconnectOpponentEventArgs e)
        {
            _isOpponentDisconnected = true;
            PvPSequence.DisconnectOpponent(PlayServer);
        }

        /// <summary>
        /// Only the host sends these values, in SendStarting; the guest gets them in
        /// AcceptStarting.
        /// </summary>
        public void SetCupBattleInfo(int hostContinuousWinCount, int guestContinuousWinCount, int hostRanking, int guestRanking)
        {
            HostContinuousWinCount = hostContinuousWinCount;
            GuestContinuousWinCount = guestContinuousWinCount;
            HostRanking = hostRanking;
            GuestRanking = guestRanking;
        }

        public void SetBWBattleInfo(BWMatchTeam bwOwnerTeam, BWMatchTeam bwOpponentTeam, string blackTeamName, string whiteTeamName)
        {
            BWOwnerTeam = bwOwnerTeam;
            BWOpponentTeam = bwOpponentTeam;
            BlackTeamName = blackTeamName;
            WhiteTeamName = whiteTeamName;
        }

        public void StopHeartBeat()
        {
            if (PlayServer != null)
            {
                PlayServer.StopHeartBeat();
            }
        }

        /// <summary>
        /// Coroutine that yields once per frame until the exchange completes. The host serializes
        /// both shuffled decks and sends them with the first wave's environment. The guest receives
        /// them, takes the host's deck_guest as its own deck and deck_host as its opponent's, then
        /// registers both decks and records a snapshot.
        /// </summary>
        public IEnumerator PrepareBattle(GameMaster gameMaster, BattleSnapShoot snapshoot, System.Action<string> callback_opponentDisconnect)
        {
            var hasPlayerInitiative = gameMaster.HasPlayerInitiative;
            var playersDeck = gameMaster.PlayersDeck;
            var opponentsDeck = gameMaster.OpponentsDeck;
            var waiting = true;
            if (IsHost)
            {
                ShuffledDeck_Host = playersDeck.ToJSON_simple();
                ShuffledDeck_Guest = opponentsDeck.ToJSON_simple();
                // The host waits only for the send to succeed; it has no error callback here.
                SendPreparing(hasPlayerInitiative, BattleEnvironment.Instance.GetEnvByWaveId(1), () => {
                    waiting = false;
                }
                );
                while (waiting)
                {
                    yield return null;
                }
            }
            else
            {
                // Success and error both end the wait, so the checks below decide what to do next.
                AcceptPreparing(gameMaster, () => waiting = false, () => waiting = false);
                while (waiting)
                {
                    yield return null;
                }

                // Stops before touching the decks if the opponent left during the exchange, and
                // reports it through the optional callback.
                if (_isOpponentDisconnected)
                {
                    if (callback_opponentDisconnect != null)
                    {
                        callback_opponentDisconnect("バトルが始まる前に相手が離脱しました。");
                    }
                    yield break;
                }

                // A null instance means Destroy ran while this coroutine was waiting.
                if (instance == null)
                {
                    yield break;
                }

                // The guest's own deck is the one the host labelled as guest.
                playersDeck.Replace(ShuffledDeck_Guest);
                opponentsDeck.Replace(ShuffledDeck_Host);

                // Registers the replaced decks under slot 1 for each side.
                DeckRegistry.Instance.Replace(PlayerType.PLAYER, 1, playersDeck);
                DeckRegistry.Instance.Replace(PlayerType.OPPONENT, 1, opponentsDeck);

                // The initiative was set in AcceptPreparing from the host's message, so the
                // snapshot records whose turn comes first.
                var battleState = gameMaster.HasPlayerInitiative
                    ? State.PVP_PLAYERS_TURN
                    : State.PVP_OPPONENTS_TURN;
                SavePvPHistory(battleState, gameMaster, snapshoot);
            }
        }

        /// <summary>
        /// The host sends the battle number, cup and team data and the stamp node. The guest starts
        /// the battle from the received data, then asks the server to confirm it; if that call
        /// fails, the instance is cleared and the coroutine ends.
        /// </summary>
        public IEnumerator StartBattle(GameMaster gameMaster, BattleSnapShoot snapshoot, System.Action callback_opponentDisconnect)
        {
            var waiting = true;
            if (IsHost)
            {
                // Uses the battle number the host already has, so the host's battle must be
                // started before this runs.
                SendStarting(gameMaster.Battle.BattleNO, BattleEnvironment.Instance.StampProxy.StampNode, () =>
                {
                    waiting = false;
                });

                while (waiting)
                {
                    yield return null;
                }
            }
            else
            {
                AcceptStarting(gameMaster, () => waiting = false, () => waiting = false);
                while (waiting)
                {
                    yield return null;
                }

                // Unlike PrepareBattle, this callback is invoked without a null check, so callers
                // must pass one.
                if (_isOpponentDisconnected)
                {
                    callback_opponentDisconnect.Invoke();
                    yield break;
                }

                if (instance == null)
                {
                    yield break;
                }

                waiting = true;
                // The error path clears the static instance, which the check below then sees.
                MainBattleBridge.CallPvPCheckAPI(gameMaster.Battle.BattleNO, () => waiting = false, () => { instance = null; waiting = false; });
                while (waiting)
                {
                    yield return null;
                }

                if (instance == null)
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// The initiative field carries the id of whichever player moves first, and the guest
        /// compares it with its own id.
        /// </summary>
        void SendPreparing(bool hasInitiative, BattleEnvVO envVo, System.Action callback)
        {

            var deckJson = new JSONClass();
            deckJson["initiative"] = hasInitiative ? PlayerID : OpponentID;
            deckJson["deck_host"] = ShuffledDeck_Host;
            deckJson["deck_guest"] = ShuffledDeck_Guest;
            deckJson["stageAssetID"] = envVo.StageAssetId;
            deckJson["boardId"] = envVo.BoardId;
            UnityUtils.StartCoroutine(PvPSequence.Instance.PreparingMessage(PlayServer, deckJson, callback));
        }

        /// <summary>
        /// Runs the receive coroutine and applies the host's decks, initiative and board before
        /// signalling success.
        /// </summary>
        void AcceptPreparing(GameMaster gameMaster, System.Action callback, System.Action callback_error)
        {
            UnityUtils.StartCoroutine(
                PvPSequence.Instance.AcceptPreparingMessage(
                    PlayServer,
                    (PvPInfoMessage battleInfoMes) =>
                    {
                        ShuffledDeck_Host = battleInfoMes._deckHost;
                        ShuffledDeck_Guest = battleInfoMes._deckGuest;
                        // True only when the host named this guest's id as the one holding
                        // initiative.
                        gameMaster.SetPlayerInitiative(battleInfoMes._initiativeOwner == PlayerID);

                        BattleEnvironment.Instance.RegisterBoardInfo(battleInfoMes._stageAssetId, battleInfoMes._boardId);

                        callback.Invoke();
                    },
                    callback_error
                )
            );
        }

        /// <summary>
        /// All numbers and team values are sent as strings; null team names become empty strings.
        /// </summary>
        void SendStarting(string battleNo, JSONNode stampNode, System.Action callback)
        {
            var fixedData = new JSONClass();
            fixedData["battleNo"] = battleNo;
            fixedData["hostContinuousWinCount"] = HostContinuousWinCount.ToString();
            fixedData["hostRanking"] = HostRanking.ToString();
            fixedData["guestContinuousWinCount"] = GuestContinuousWinCount.ToString();
            fixedData["guestRanking"] = GuestRanking.ToString();
            fixedData["bwOwnerTeam"] = BWOwnerTeam.ToString();
            fixedData["bwOpponentTeam"] = BWOpponentTeam.ToString();
            fixedData["blackTeamName"] = BlackTeamName ?? string.Empty;
            fixedData["whiteTeamName"] = WhiteTeamName ?? string.Empty;
            fixedData["stampNode"] = stampNode.ToString();
            UnityUtils.StartCoroutine(PvPSequence.Instance.SendStartingMessage(PlayServer, fixedData, callback));
        }

        /// <summary>
        /// The values received are from the host's side, so this side's owner and opponent teams
        /// are taken crosswise.
        /// </summary>
        void AcceptStarting(GameMaster gameMaster, System.Action callback, System.Action callback_disconnectOpponent)
        {
            UnityUtils.StartCoroutine(
                PvPSequence.Instance.AcceptStartingMessage(
                    PlayServer,
                    (PvPInfoMessage2 battleInfoMes) =>
                    {
                        gameMaster.Battle.Start(battleInfoMes._battleNo, false);

                        HostContinuousWinCount = battleInfoMes._hostContinuousWinCount;
                        HostRanking = battleInfoMes._hostRanking;
                        GuestContinuousWinCount = battleInfoMes._guestContinuousWinCount;
                        GuestRanking = battleInfoMes._guestRanking;
                        // The host's opponent team becomes this guest's own team; an empty or
                        // undefined name becomes UNKNOWN instead of throwing in Enum.Parse.
                        BWOwnerTeam = !string.IsNullOrEmpty(battleInfoMes._bwOpponentTeam)
                                        && System.Enum.IsDefined(typeof(BWMatchTeam), battleInfoMes._bwOpponentTeam)
                                        ? (BWMatchTeam)System.Enum.Parse(typeof(BWMatchTeam), battleInfoMes._bwOpponentTeam)
                                        : BWMatchTeam.UNKNOWN;
                        BWOpponentTeam = !string.IsNullOrEmpty(battleInfoMes._bwOwnerTeam)
                                        && System.Enum.IsDefined(typeof(BWMatchTeam), battleInfoMes._bwOwnerTeam)
                                        ? (BWMatchTeam)System.Enum.Parse(typeof(BWMatchTeam), battleInfoMes._bwOwnerTeam)
                                        : BWMatchTeam.UNKNOWN;
                        BlackTeamName = battleInfoMes._blackTeamName;
                        WhiteTeamName = battleInfoMes._whiteTeamName;
                        // Limits the stamps this side can use to the set the host sent.
                        BattleEnvironment.Instance.SetAvailableStamp(JSON.Parse(battleInfoMes._stampNode), false);

                        callback.Invoke();
                    },
                    callback_disconnectOpponent
                )
            );
        }

        /// <summary>
        /// PlayersTurnState names the callbacks: onTimeoutOther allows input once the turn start is
        /// synced, onTimeout gives the command on a timeout, onDisconnectOther and onDisconnect
        /// run once the move or the timeout has been sent.
        /// </summary>
        public IEnumerator Game_TurnOwner(IPlaceCommand placeCmd, System.Action onTimeoutOther, System.Func<IPlaceCommand> onTimeout,
            System.Action onDisconnectOther, System.Action onDisconnect)
        {
            return PvPSequence.Instance.Game_TurnOwner(PlayServer, placeCmd, onTimeoutOther, onTimeout, onDisconnectOther, onDisconnect);
        }

        /// <summary>
        /// Forwards to the sequence with the current connection.
        /// </summary>
        public IEnumerator Game_Opponent(IPlaceCommand placeCmd)
        {
            return PvPSequence.Instance.Game_Opponent(PlayServer, placeCmd);
        }

        /// <summary>
        /// Records the state as a normal recovery point.
        /// </summary>
        public static void SavePvPHistory(State battleState, GameMaster gameMaster, BattleSnapShoot snapshoot)
        {
            snapshoot.RecordSnapshoot(battleState, gameMaster, RecoveryState.NORMAL_RECOVERING, true, false);
        }

        /// <summary>
        /// Only the NPC connection takes part in suspending; for human opponents this does nothing.
        /// </summary>
        public void Suspend(bool onBackground)
        {
            if (pvNPCConnection != null)
            {
                pvNPCConnection.Suspend(onBackground, this);
            }
        }

        /// <summary>
        /// Ends at once without a connection; otherwise it waits for either success or error before
        /// finishing.
        /// </summary>
        public IEnumerator Leave()
        {
            if (PlayServer == null)
            {
                yield break;
            }

            var waiting = true;
            string errorMsg = string.Empty;
            PlayServer.Leave(() =>
            {
                waiting = false;
            },
            (string error) =>
            {
                waiting = false;
                errorMsg = error;
            });

            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Unsubscribes the disconnect handler, tears down the sequence, stops polling and clears
        /// the singleton, so the next Instance access starts over.
        /// </summary>
        public void Destroy()
        {
            if (PlayServer != null)
            {
                PlayServer.Destroy(null);
                PlayServer.DisconnectOpponentHandler -= OnDisconnectOpponent;
            }
            PvPSequence.Instance.Destroy();
            StopPvPStatusCheck();
            instance = null;
        }

        /// <summary>
        /// Polling is skipped for NPC opponents; starting again restarts the loop through the same
        /// checker.
        /// </summary>
        internal void StartPvPStatusCheck(Battle battle, System.Action<string> errorCallback)
        {
            if (IsOpponentNPC)
            {
                return;
            }

            if (_statusChecker == null)
            {
                _statusChecker = new PvPStatusChecker();
            }
            _statusChecker.Start(battle, errorCallback);
        }

        internal void StopPvPStatusCheck()
        {
            if (_statusChecker == null)
            {
                return;
            }
            _statusChecker.Stop();
        }
    }

    /// <summary>
    /// Polls the server's view of one battle on a 45-second period, ending quietly when the battle
    /// settles and calling back with a message when the status is unexpected or the request fails.
    /// </summary>
    class PvPStatusChecker
    {
        /// <summary>
        /// 45 seconds in ticks: 10,000,000 ticks per second times 45 gives 450,000,000.
        /// </summary>
        private static readonly long INTERVAL = TimeSpan.TicksPerSecond * 45;
        private long _lastCheckTime;
        private IEnumerator _task;
        private Battle _battle;
        private Action<string> _errorCallback;

        public PvPStatusChecker()
        {
        }

        internal void Start(Battle battle, Action<string> errorCallback)
        {
            // Stops any running loop first, so at most one check coroutine runs for each checker.
            Stop();
            _lastCheckTime = DateTime.Now.Ticks;
            _battle = battle;
            _errorCallback = errorCallback;
            // The enumerator is kept so Stop can stop this exact coroutine.
            _task = Check();
            UnityUtils.StartCoroutine(_task);
        }

        internal void Stop()
        {
            if (_task == null)
            {
                return;
            }
            UnityUtils.StopCoroutine(_task);
            _task = null;
        }

        private IEnumerator Check()
        {
            while (true)
            {
                // Yields once per frame until 45 seconds have passed since the last check or
                // start; for example, a start at tick T first calls the server at T plus
                // 450,000,000 or later.
                while (DateTime.Now.Ticks - _lastCheckTime < INTERVAL)
                {
                    yield return null;
                }

                bool waiting = true;
                bool abort = false;
                string errorMsg = null;

                APIProxy.CallPvPCheckAPI(
                    _battle.BattleNO,
                    (api, result) =>
                    {
                        var status = result.Result;
                        // A battle that already has a result ends the polling whatever the server
                        // reports.
                        if (_battle.HasResult)
                        {
                            waiting = false;
                            abort = true;
                            return;
                        }
                        // This status stops polling without an error; "unsettled" means the battle
                        // is still running and polling continues, while any other status becomes
                        // an error message.
                        if (status == "noplayer_nogame")
                        {
                            abort = true;
                        }
                        else if (status != "unsettled")
                        {
                            errorMsg = string.Format("エラーが発生しました\n\nバトルステータスが異常です。\nこのバトルは続行できません。\n\n[{0}]", status);
                        }
                        waiting = false;
                    },
                    (api, error) =>
                    {
                        // A failed request is reported with its status in a fixed message.
                        errorMsg = string.Format("エラーが発生しました\n\nバトルのステータスチェックに失敗しました。\n(逆転オセロニアは通信状態の良いところでプレイしてください。)\n\n[{0}]", error.Status);
                        waiting = false;
                    }
                );

                while (waiting)
                {
                    yield return null;
                }

                // Ending here calls no error callback.
                if (abort)
                {
                    yield break;
                }

                // No error means the interval restarts from now.
                if (string.IsNullOrEmpty(errorMsg))
                {
                    _lastCheckTime = DateTime.Now.Ticks;
                    continue;
                }

                // An error is reported at most once, then polling stops for good until Start is
                // called again.
                if (_errorCallback != null)
                {
                    _errorCallback(errorMsg);
                }
                yield break;
            }
        }
    }
}
