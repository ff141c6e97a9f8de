/*
 * Runs the network side of a PvP battle's steps in two forms, chosen by whether the opponent is
 * still connected. Opponent_Online turns each step into a game command on PvPPlayConnection. Its
 * Send waits for the server's answer and its Accept waits for the matching command from the
 * opponent; both poll once a frame and give up when the connection state shows the opponent or the
 * link gone. Opponent_Offline completes every step at once, treats the opponent's moves as
 * timeouts and fetches the battle's starting data through APIProxy.CallPvPRecovery. PvPCountDown
 * limits how long the player's own move is awaited.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Services;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.PvPs
{
    /// <summary>
    /// Waits for the turn owner's move: ends as soon as the command holds a placement, or after
    /// TURN_SECONDS, when the command is marked as timed out.
    /// </summary>
    public class PvPCountDown
    {
        /// <summary>
        /// Seconds a player has for one move.
        /// </summary>
        public const float TURN_SECONDS = 60f;

        /// <summary>
        /// Polls once a frame against DateTime.UtcNow, so the limit counts real time and ignores
        /// Unity's time scale. A move arriving at 12 s ends the loop with IsTimeout untouched; with
        /// no move by 60 s the flag is set and the routine ends.
        /// </summary>
        public IEnumerator CountDown(IPlaceCommand cmd)
        {
            var start = DateTime.UtcNow;
            while (!cmd.HasCommand)
            {
                if ((DateTime.UtcNow - start).TotalSeconds >= TURN_SECONDS)
                {
                    cmd.IsTimeout = true;
                    yield break;
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// The opponent is connected: each step is a "game" message on the play server (PvPPlayConnection.Game)
    /// and its answer (ListenOneShot), named by CommandType. The host sends PREPARING (decks,
    /// initiative, board) and STARTING (battle number, win counts, rankings, teams and their names, stamps); each
    /// turn the owner sends TURN_START_SYNC, then PLACED_PIECE with the move or I_TIME_OUT.
    /// </summary>
    public class Opponent_Online : PvPSequence
    {
        /// <summary>
        /// A null message goes out as an empty object, as Send substitutes one.
        /// </summary>
        public override IEnumerator PreparingMessage(PvPPlayConnection playServer, JSONClass message, Action callback)
        {
            return Send(playServer, CommandType.PREPARING, message, callback);
        }

        public override IEnumerator AcceptPreparingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage> callback, Action callback_disconnectOpponent)
        {
            return Accept(playServer, CommandType.PREPARING, content =>
            {
                // The decks stay JSON nodes; the other fields are read as strings.
                callback(new PvPInfoMessage
                {
                    _initiativeOwner = content["initiative"].Value,
                    _stageAssetId = content["stageAssetID"].Value,
                    _boardId = content["boardId"].Value,
                    _deckHost = content["deck_host"],
                    _deckGuest = content["deck_guest"],
                });
            }, callback_disconnectOpponent);
        }

        public override IEnumerator SendStartingMessage(PvPPlayConnection playServer, JSONClass message, Action callback)
        {
            return Send(playServer, CommandType.STARTING, message, callback);
        }

        public override IEnumerator AcceptStartingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage2> callback, Action callback_disconnectOpponent)
        {
            return Accept(playServer, CommandType.STARTING, content =>
            {
                callback(new PvPInfoMessage2
                {
                    _battleNo = content["battleNo"].Value,
                    _hostContinuousWinCount = content["hostContinuousWinCount"].AsInt,
                    _hostRanking = content["hostRanking"].AsInt,
                    _guestContinuousWinCount = content["guestContinuousWinCount"].AsInt,
                    _guestRanking = content["guestRanking"].AsInt,
                    _bwOwnerTeam = content["bwOwnerTeam"].Value,
                    _bwOpponentTeam = content["bwOpponentTeam"].Value,
                    _blackTeamName = content["blackTeamName"].Value,
                    _whiteTeamName = content["whiteTeamName"].Value,
                    _stampNode = content["stampNode"].Value,
                });
            }, callback_disconnectOpponent);
        }

        protected override IEnumerator LetMeStartInput(PvPPlayConnection playServer, Action sccess = null)
        {
            // sccess runs once the server has answered, or once the connection shows the opponent
            // gone.
            return Send(playServer, CommandType.TURN_START_SYNC, new JSONClass(), sccess);
        }

        protected override IEnumerator AcceptStartInput(PvPPlayConnection playServer)
        {
            // The sync carries nothing that is used, so the handler is empty; with no disconnect
            // callback, losing the opponent simply ends the wait.
            return Accept(playServer, CommandType.TURN_START_SYNC, content => { }, null);
        }

        protected override IEnumerator LetMePutPiece(PvPPlayConnection playServer, IPlaceCommand cmd, Action callback_acceptPutPiece)
        {
            // The command's PlaceInfo is sent as the content of the move.
            return Send(playServer, CommandType.PLACED_PIECE, cmd.PlaceInfo, callback_acceptPutPiece);
        }

        protected override IEnumerator AcceptPutPiece(PvPPlayConnection playServer, IPlaceCommand placeCmd)
        {
            // Cleared by whichever of the two handlers runs first; the other then returns at once,
            // so one turn yields one result.
            bool waiting = true;
            Action<JSONNode> onMove = content =>
            {
                if (!waiting) return;
                waiting = false;
                // Both subscriptions are dropped as soon as either answer arrives.
                playServer.UnSubscribe(CommandType.PLACED_PIECE);
                playServer.UnSubscribe(CommandType.I_TIME_OUT);
                Apply(content, placeCmd);
            };
            Action<JSONNode> onTimeout = content =>
            {
                if (!waiting) return;
                waiting = false;
                playServer.UnSubscribe(CommandType.PLACED_PIECE);
                playServer.UnSubscribe(CommandType.I_TIME_OUT);
                // A timed-out move may still carry a cell, which Apply then places.
                placeCmd.IsTimeout = true;
                Apply(content, placeCmd);
            };
            playServer.CheckPendingCommandOrListenOneShot(CommandType.PLACED_PIECE, onMove);
            // If a pending PLACED_PIECE was handled during the call above, waiting is already
            // false and no timeout listener is added.
            if (waiting)
            {
                playServer.CheckPendingCommandOrListenOneShot(CommandType.I_TIME_OUT, onTimeout);
            }
            while (waiting && !IsOpponentGone(playServer))
            {
                yield return null;
            }
            // Losing the opponent before any answer arrives counts as a timeout.
            if (waiting)
            {
                placeCmd.IsTimeout = true;
            }
        }

        protected override IEnumerator TellTimeout(PvPPlayConnection playServer, Func<IPlaceCommand> timeout, Action callback_acceptTimeout)
        {
            var cmd = timeout();
            // The move made by the time the turn ran out is sent if there is one; otherwise an
            // empty object is sent.
            var info = cmd != null && cmd.HasCommand ? cmd.PlaceInfo : new JSONClass();
            return Send(playServer, CommandType.I_TIME_OUT, info, callback_acceptTimeout);
        }

        /// <summary>
        /// A move sent with col, row and uqid is placed on the command; one without a cell is not.
        /// </summary>
        private static void Apply(JSONNode content, IPlaceCommand placeCmd)
        {
            // A missing key in SimpleJSON yields a node that compares equal to null, so content
            // lacking any of the three fields places nothing.
            if (content == null || content["uqid"] == null || content["col"] == null || content["row"] == null)
            {
                return;
            }
            int col = content["col"].AsInt;
            int row = content["row"].AsInt;
            // A negative col or row is not placed: col -1 with row 3 leaves the command unchanged.
            if (col < 0 || row < 0)
            {
                return;
            }
            placeCmd.Place(col, row, content["uqid"].Value);
        }

        private static bool IsOpponentGone(PvPPlayConnection playServer)
        {
            var state = playServer.State;
            // Any of these states ends the waits in Send, Accept and AcceptPutPiece.
            return state == PvPConnectionState.DISCONNECTED_OPPONENT
                || state == PvPConnectionState.DISCONNECTED
                || state == PvPConnectionState.SERVICE_ERROR
                || state == PvPConnectionState.SOCKET_ERROR;
        }

        /// <summary>
        /// Sends one game command and waits until the server took it (or failed); then calls back.
        /// </summary>
        private static IEnumerator Send(PvPPlayConnection playServer, CommandType type, JSONClass content, Action callback)
        {
            bool waiting = true;
            // Success and error both just end the wait; the callback runs afterwards either way.
            playServer.Game(type, content ?? new JSONClass(), () => waiting = false, error => waiting = false);
            while (waiting && !IsOpponentGone(playServer))
            {
                yield return null;
            }
            // The callback also runs when the wait ended because the opponent was lost.
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Waits for one game command from the opponent; if the opponent leaves first, calls
        /// onDisconnect instead.
        /// </summary>
        private static IEnumerator Accept(PvPPlayConnection playServer, CommandType type, Action<JSONNode> onReceive, Action onDisconnect)
        {
            bool waiting = true;
            JSONNode received = null;
            // When the command is already pending the handler may run during this call, and the
            // loop below is then skipped.
            playServer.CheckPendingCommandOrListenOneShot(type, content =>
            {
                received = content;
                waiting = false;
            });
            while (waiting && !IsOpponentGone(playServer))
            {
                yield return null;
            }
            if (waiting)
            {
                // The listener is removed so that a late command is not handled here; onReceive is
                // not called in this case.
                playServer.UnSubscribe(type);
                if (onDisconnect != null)
                {
                    onDisconnect();
                }
                yield break;
            }
            onReceive(received);
        }
    }

    /// <summary>
    /// The opponent has left: nothing is sent and nothing arrives. The player's own steps go on
    /// at once, waits for the opponent end at once (their moves count as timed out), the
    /// preparing wait reports the disconnection, and the battle the host started (its number,
    /// win counts, rankings, teams, stamps) is asked of the server (/pvpbattle/recovery).
    /// </summary>
    public class Opponent_Offline : PvPSequence
    {
        public override IEnumerator PreparingMessage(PvPPlayConnection playServer, JSONClass message, Action callback)
        {
            // No message goes out; the step completes at once.
            if (callback != null) callback();
            yield break;
        }

        public override IEnumerator AcceptPreparingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage> callback, Action callback_disconnectOpponent)
        {
            // With no opponent to send the preparing data, waiting for it reports the
            // disconnection straight away.
            if (callback_disconnectOpponent != null) callback_disconnectOpponent();
            yield break;
        }

        public override IEnumerator SendStartingMessage(PvPPlayConnection playServer, JSONClass message, Action callback)
        {
            if (callback != null) callback();
            yield break;
        }

        public override IEnumerator AcceptStartingMessage(PvPPlayConnection playServer, Action<PvPInfoMessage2> callback, Action callback_disconnectOpponent)
        {
            // The loop below ends only after one of the two recovery callbacks has run.
            bool waiting = true;
            APIProxy.CallPvPRecovery(PvP.Instance.OpponentID, PvP.Instance.PlayerID, model =>
            {
                waiting = false;
                callback(new PvPInfoMessage2
                {
                    _battleNo = model.BattleNo,
                    _hostContinuousWinCount = model.OwnerContinuousWinCount,
                    _hostRanking = model.OwnerRanking,
                    _guestContinuousWinCount = model.OpponentContinuousWinCount,
                    _guestRanking = model.OpponentRanking,
                    _bwOwnerTeam = model.BWOwnerTeam.ToString(),
                    _bwOpponentTeam = model.BWOpponentTeam.ToString(),
                    _blackTeamName = model.BlackTeamName,
                    _whiteTeamName = model.WhiteTeamName,
                    _stampNode = model.StampNode == null ? "{}" : model.StampNode.ToString(),
                });
            }, error =>
            {
                // A failed recovery is reported as a disconnection, and callback is not called.
                waiting = false;
                if (callback_disconnectOpponent != null) callback_disconnectOpponent();
            });
            while (waiting)
            {
                yield return null;
            }
        }

        protected override IEnumerator LetMeStartInput(PvPPlayConnection playServer, Action sccess = null)
        {
            if (sccess != null) sccess();
            yield break;
        }

        protected override IEnumerator AcceptStartInput(PvPPlayConnection playServer)
        {
            yield break;
        }

        protected override IEnumerator LetMePutPiece(PvPPlayConnection playServer, IPlaceCommand cmd, Action callback_acceptPutPiece)
        {
            if (callback_acceptPutPiece != null) callback_acceptPutPiece();
            yield break;
        }

        protected override IEnumerator AcceptPutPiece(PvPPlayConnection playServer, IPlaceCommand placeCmd)
        {
            // Nothing can arrive to place, so the opponent's move always counts as timed out.
            placeCmd.IsTimeout = true;
            yield break;
        }

        protected override IEnumerator TellTimeout(PvPPlayConnection playServer, Func<IPlaceCommand> timeout, Action callback_acceptTimeout)
        {
            // timeout() is still called, although nothing is sent.
            timeout();
            if (callback_acceptTimeout != null) callback_acceptTimeout();
            yield break;
        }
    }
}
