/*
 * Runs the pre-battle handshake for player-versus-player matches along three paths: a guest path
 * that waits in the live lobby for an invitation, a host path that invites an opponent, and an NPC
 * path. Each path is a serial coroutine of PvPReadyPlayer wait steps that ends in a deck exchange.
 * Listeners use the events to show invite prompts, deck selection, errors and completion, and send
 * answers back through Accept and SetOwnDeck. The host, guest and disconnect-check routines share
 * one PvPReadyPlayer, and StopAllRoutines cancels all three and resets its retry state. Destroy
 * unhooks the live-status handler that the constructor registers.
 */
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using System;
using System.Collections;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.PvP {
	// NOTE: 主にハンドリングで利用.
	public class PvPReady {
		/// <summary>
		/// Each event starts with an empty delegate, so it can be raised without a null check even
		/// when nobody has subscribed.
		/// </summary>
		public event EventHandler<PvPReadyInviteEventArgs> InviteEvent = delegate {	};
		public event EventHandler<PvPReadyOpponentRejectEventArgs> OpponentRejectEvent = delegate { };
		public event EventHandler<PvPReadyConfirmDeckEventArgs> SetDeckEvent = delegate { };
		public event EventHandler<PvPReadyOpponentLeaveEventArgs> OpponentLeaveEvent = delegate { };
		public event EventHandler<PvPReadyCompleteEventArgs> ReadyCompleteEvent = delegate {};
		public event EventHandler<PvPReadyActionErrorEventArgs> ActionErrorEvent = delegate {};
		public event EventHandler<PvPReadyAPIErrorEventArgs> APIErrorEvent = delegate {};

		private PvPReadyPlayer mPlayer;
		/// <summary>
		/// Each routine field holds a running coroutine or null; the Stop methods below stop it and
		/// set it back to null.
		/// </summary>
		private Routine mHostRoutine;
		private Routine mGuestRoutine;
		private Routine mCheckStateRoutine;
		/// <summary>
		/// Set only by Destroy. Once it is set, Leave, AuthLive, Invite and SetOwnDeck return at
		/// once, and Accept reports an action error.
		/// </summary>
		private bool mDestroy;

		public PvPReady () {
			// The player reports failures in its wait steps through these two callbacks, which
			// stop every routine here and raise the error events.
			mPlayer = new PvPReadyPlayer (OnActionError, OnAPIError);
			UserManager.Instance.LiveStatusEvent += OnLiveStatusChanged;
		}

		public bool RunningReadyProccess {
			get;
			private set;
		}

		public void Destroy () {
			if (mDestroy) {
				return;
			}

			// Leave must run before the flag is set, because Leave itself returns early once
			// mDestroy is true.
			Leave ();

			UserManager.Instance.LiveStatusEvent -= OnLiveStatusChanged;
			mDestroy = true;
		}

		public void Leave (bool forcePlay = false) {
			if (mDestroy) {
				return;
			}

			// The flag is cleared and every routine stopped before the connections are closed, so
			// no step keeps running against a closed connection.
			RunningReadyProccess = false;
			StopAllRoutines ();
			mPlayer.LeaveLive ();
			mPlayer.LeavePlay (false, forcePlay);
		}

		public void AuthLive () {
			if (mDestroy) {
				return;
			}

			// If the live lobby cannot be reached, the ready process leaves fully instead of
			// waiting.
			if (!PvPReadyHelper.ConnectableLive) {
				Leave ();
				return;
			}

			// AuthLive always starts again from nothing. It stops every routine, including the
			// disconnect check, leaves any play session without the reject flag and clears the
			// running flag.
			StopAllRoutines ();
			mPlayer.LeavePlay (false, false);
			RunningReadyProccess = false;

			mGuestRoutine = Routine.Serial (
				mPlayer.WaitAuthLiveAsGuest (),
				mPlayer.WaitInviteAsGuest (),
				Routine.Func (() => {
					RunningReadyProccess = true;
					mPlayer.LeaveLive ();
					// Once an invite arrives, only one path may go on. If this player ended up as
					// host or has no opponent id, the guest routine stops itself; otherwise the
					// host routine is stopped.
					if (mPlayer.IsHost || mPlayer.OpponentId == null) {
						StopGuestRoutine ();
					} else {
						StopHostRoutine ();
					}
				}),
				mPlayer.RetrieveOpponent (),
				mPlayer.WaitAuthPlay (),
				mPlayer.WaitEnterRoomAsGuest (),
				mPlayer.WaitConfirmInviteStateAsGuest (),
				Routine.Func (() => {
					ConfirmInviteAsGuest ();
				}),
				mPlayer.WaitConfirmAcceptAsGuest (),
				mPlayer.SendGameAcceptToHost (),
				Routine.Func (() => {
					// Deck selection is raised only after the acceptance has been sent to the
					// host.
					ConfirmDeck ();
					mPlayer.SetWaitingDeckStates ();
				}),
				mPlayer.WaitOpponentDeckNo (40),
				mPlayer.WaitOwnDeck (),
				mPlayer.WaitRetrieveOpponentDeck (),
				mPlayer.SendGameOwnDeckNo (),
				Routine.Func (() => {
					// The guest waits for the host's deck number before it sends its own, while
					// the host in Invite sends first and then waits. Each side therefore waits
					// only for a number the other has already sent.
					ReadyComplete ();
				})
			);

			UnityUtils.StartCoroutine (mGuestRoutine);
			// The disconnect check is started only here, so it runs beside the guest routine and
			// beside any host routine Invite starts later.
			CheckReadyState ();
		}

		/// <summary>
		/// Returns false when destroyed, when play cannot connect or when StartInviteAsHost
		/// refuses. It returns true only after the host routine has started.
		/// </summary>
		public bool Invite (PvPReadyType pvpType, PvPBattleOpponentModel opponent, string boardId, string pvpGroup) {
			if (mDestroy || !PvPReadyHelper.ConnectablePlay) {
				return false;
			}
			bool result = mPlayer.StartInviteAsHost (opponent, pvpType, pvpGroup);
			if (!result) {
				return false;
			}
			RunningReadyProccess = true;

			mHostRoutine = Routine.Serial (
				mPlayer.WaitAuthPlay (),
				Routine.Func (() => {
					// If the player is no longer host after authenticating, the host routine stops
					// itself and the guest path takes over.
					if (mPlayer.IsHost) {
						mPlayer.DecideBoardIdAsHost (boardId);
					} else {
						StopHostRoutine ();
					}
				}),
				mPlayer.WaitCreateRoomAsHost (),
				mPlayer.WaitAcceptInviteAsHost (),
				Routine.Func (() => {
					// After the opponent accepts, the lobby is left, the guest routine is stopped
					// and deck selection begins.
					CompleteInvitationThenStartDeckSelection ();
				}),
				mPlayer.WaitOwnDeck (),
				mPlayer.SendGameOwnDeckNo (),
				mPlayer.WaitOpponentDeckNo (40),
				mPlayer.WaitRetrieveOpponentDeck (),
				Routine.Func (() => {
					ReadyComplete ();
				})
			);
			UnityUtils.StartCoroutine (mHostRoutine);
			return true;
		}

		/// <summary>
		/// Does no live or play wait. The board, invite and deck-selection start all happen in the
		/// first step, and the opponent's deck comes from WaitOpponentDeckToNPC.
		/// </summary>
		public void BattleToNPC (PvPReadyType pvpType, PvPBattleOpponentModel opponent, string boardId) {
			RunningReadyProccess = true;

			mHostRoutine = Routine.Serial (
				Routine.Func (() => {
					mPlayer.DecideBoardIdAsHost (boardId);
					mPlayer.StartInviteAsHost (opponent, pvpType, null);
					CompleteInvitationThenStartDeckSelection ();
				}),
				mPlayer.WaitOwnDeck (),
				mPlayer.WaitOpponentDeckToNPC (),
				Routine.Func (() => {
					ReadyComplete ();
				})
			);
			UnityUtils.StartCoroutine (mHostRoutine);
		}

		/// <summary>
		/// Shared by the host path and the NPC path, so both leave the lobby and cancel the guest
		/// routine before deck selection.
		/// </summary>
		private void CompleteInvitationThenStartDeckSelection () {
			mPlayer.LeaveLive ();
			StopGuestRoutine ();
			ConfirmDeck ();
			mPlayer.SetWaitingDeckStates ();
		}

		/// <summary>
		/// Only valid while the guest is waiting to confirm acceptance; any other state raises
		/// ActionErrorEvent. Declining calls Leave.
		/// </summary>
		public void Accept (bool accepted) {
			if (mDestroy || !mPlayer.WaitingConfirmAcceptAsGuest) {
				OnActionError (PvPReadyStatus.ERRORS_INVALID_STATUS, "バトルの承諾に失敗しました。");
				return;
			}

			if (accepted) {
				mPlayer.SetAcceptStateAsGuest ();
			} else {
				Leave ();
			}
		}

		public void SetOwnDeck (CardDeckModel deck) {
			if (mDestroy) {
				return;
			}
			mPlayer.SetOwnDeck (deck);
		}

		private void ConfirmInviteAsGuest () {
			PvPReadyInviteEventArgs e = new PvPReadyInviteEventArgs (mPlayer.PvPType, mPlayer.PvPGroup, mPlayer.Opponent);
			InviteEvent (this, e);
		}

		private void ConfirmDeck () {
			PvPReadyConfirmDeckEventArgs e =
				new PvPReadyConfirmDeckEventArgs (mPlayer.PvPType, mPlayer.Opponent, mPlayer.BoardId);
			SetDeckEvent (this, e);
		}

		/// <summary>
		/// Stops every routine first, including the disconnect check, so an opponent who
		/// disconnects after completion is not handled here.
		/// </summary>
		private void ReadyComplete () {
			StopAllRoutines ();
			PvPReadyCompleteEventArgs e = new PvPReadyCompleteEventArgs (mPlayer.Play, mPlayer.PvPType, mPlayer.IsHost,
				                              mPlayer.OwnDeck, mPlayer.OpponentDeck, mPlayer.Opponent, mPlayer.BoardId,
				                              PvPSearchOpponentAPIHelper.MacthingTimeSeconds);
			ReadyCompleteEvent (this, e);
		}

		/// <summary>
		/// Wraps the endless disconnect poll so it can be stopped like the other routines.
		/// </summary>
		private void CheckReadyState () {
			mCheckStateRoutine = Routine.Serial (
				CheckDisconnectedOpponent ()
			);
			UnityUtils.StartCoroutine (mCheckStateRoutine);
		}

		/// <summary>
		/// RoomId and OpponentId are read after LeavePlay and AuthLive, so the event carries
		/// whatever the player still holds at that point.
		/// </summary>
		private void Reject () {
			mPlayer.LeavePlay (true, false);
			AuthLive ();
			PvPReadyOpponentRejectEventArgs e = new PvPReadyOpponentRejectEventArgs (mPlayer.RoomId, mPlayer.OpponentId);
			OpponentRejectEvent (this, e);
		}

		private void ExitOpponent () {
			// A disconnect is ignored once the ready process has completed.
			if (mPlayer.ReadyCompleted) {
				return;
			}
			// ReadyStarted is read before LeavePlay and AuthLive run. OpponentLeaveEvent is raised
			// only when it was true.
			bool wasHost = mPlayer.ReadyStarted;
			mPlayer.LeavePlay (true, false);
			AuthLive ();
			if (!wasHost) {
				return;
			}
			PvPReadyOpponentLeaveEventArgs e = new PvPReadyOpponentLeaveEventArgs (mPlayer.RoomId, mPlayer.OpponentId);
			OpponentLeaveEvent (this, e);
		}

		/// <summary>
		/// During maintenance the process leaves fully; any other live-status change restarts the
		/// lobby wait.
		/// </summary>
		private void OnLiveStatusChanged (object sender, LiveStatusEventArgs args) {
			if (args.IsLiveMaintenance) {
				Leave ();
			} else {
				AuthLive ();
			}
		}

		/// <summary>
		/// With a display message the error goes to listeners and nothing restarts. Without one,
		/// SOCKET_ERROR leaves fully and any other status restarts the lobby wait through AuthLive.
		/// </summary>
		private void OnActionError (PvPReadyStatus status, string displayMessage) {
			StopAllRoutines ();
			if (displayMessage != null) {
				PvPReadyActionErrorEventArgs e = new PvPReadyActionErrorEventArgs (status, displayMessage);
				ActionErrorEvent (this, e);
			} else {
				if (status == PvPReadyStatus.SOCKET_ERROR) {
					Leave ();
				} else {
					AuthLive ();
				}
			}
		}

		/// <summary>
		/// Routines are stopped but no retry is made; listeners decide what to do using the room,
		/// opponent and error.
		/// </summary>
		private void OnAPIError (APIError apiError) {
			StopAllRoutines ();
			PvPReadyAPIErrorEventArgs e = new PvPReadyAPIErrorEventArgs (mPlayer.RoomId, mPlayer.OpponentId, apiError);
			APIErrorEvent (this, e);
		}

		/// <summary>
		/// Polls once per frame. A disconnect while the host waits for acceptance counts as a
		/// rejection and ends the loop; at any other point it goes to ExitOpponent.
		/// </summary>
		private IEnumerator CheckDisconnectedOpponent () {
			while (true) {
				if (mPlayer.Play.DisconnectedOpponent) {
					StopAllRoutines ();
					if (mPlayer.WaitingAcceptInviteAsHost) {
						Reject ();
						yield break;
					} else {
						ExitOpponent ();
					}
				}
				yield return null;
			}
		}

		/// <summary>
		/// Stops the guest, host and check routines and clears the player's retry state, so the
		/// next routine starts with fresh retries.
		/// </summary>
		private void StopAllRoutines () {
			StopGuestRoutine ();
			StopHostRoutine ();
			StopCheckRoutine ();
			mPlayer.ResetRetry ();
		}

		private void StopGuestRoutine () {
			if (mGuestRoutine != null) {
				mGuestRoutine.Stop ();
				mGuestRoutine = null;
			}
		}

		private void StopHostRoutine () {
			if (mHostRoutine != null) {
				mHostRoutine.Stop ();
				mHostRoutine = null;
			}
		}

		private void StopCheckRoutine () {
			if (mCheckStateRoutine != null) {
				mCheckStateRoutine.Stop ();
				mCheckStateRoutine = null;
			}
		}
	}

	/// <summary>
	/// Carries the room and opponent of an invite that ended because the opponent disconnected
	/// while acceptance was pending.
	/// </summary>
	public class PvPReadyOpponentRejectEventArgs : EventArgs {
		public PvPReadyOpponentRejectEventArgs (string roomId, string opponentId) {
			RoomId = roomId;
			OpponentId = opponentId;
		}

		public string RoomId { get; private set; }
		public string OpponentId { get; private set; }

		public override string ToString () {
			// Text for logging only.
			return string.Format ("[OpponentRejectEventArgs: \nRoomId = {0}, OpponentId = {1}]",
				RoomId,
				OpponentId);
		}
	}

	/// <summary>
	/// Raised from ExitOpponent only when the ready process had started before the opponent left.
	/// </summary>
	public class PvPReadyOpponentLeaveEventArgs : EventArgs {
		public PvPReadyOpponentLeaveEventArgs (string roomId, string opponentId) {
			RoomId = roomId;
			OpponentId = opponentId;
		}

		public string RoomId { get; private set; }
		public string OpponentId { get; private set; }

		public override string ToString () {
			return string.Format ("[PvPReadyOpponentLeaveEventArgs: \nRoomId = {0}, OpponentId = {1}]", RoomId, OpponentId);
		}
	}

	/// <summary>
	/// Sent to the guest's listeners so they can show the invitation before the player accepts.
	/// </summary>
	public class PvPReadyInviteEventArgs : EventArgs {
		public PvPReadyInviteEventArgs (PvPReadyType type, string pvpGroup, PvPBattleOpponentModel opponent) {
			PvPType = type;
			PvPGroup = pvpGroup;
			Opponent = opponent;
		}

		public PvPReadyType PvPType { get; private set; }
		public string PvPGroup { get; private set; }
		public PvPBattleOpponentModel Opponent { get; private set; }

		public override string ToString () {
			return string.Format ("[ConfirmInviteEventArgs: \nPvPType = {0}, PvPGroupe = {1}, Opponent = {2}]",
				PvPType,
				PvPGroup,
				Opponent);
		}
	}

	/// <summary>
	/// Raised on every path when deck selection begins; BoardId is the board chosen by the host.
	/// </summary>
	public class PvPReadyConfirmDeckEventArgs : EventArgs {
		public PvPReadyConfirmDeckEventArgs (PvPReadyType type, PvPBattleOpponentModel opponent, string boardId) {
			PvPType = type;
			Opponent = opponent;
			BoardId = boardId;
		}

		public PvPReadyType PvPType { get; private set; }
		public PvPBattleOpponentModel Opponent { get; private set; }
		public string BoardId { get; private set; }
	}

	/// <summary>
	/// Holds the live play connection and both decks, handed over when every ready step is
	/// finished.
	/// </summary>
	public class PvPReadyCompleteEventArgs : EventArgs {
		public PvPReadyCompleteEventArgs (PvPPlayConnection play, PvPReadyType readyType, bool isHost, CardDeckModel ownDeck, CardDeckModel opponentDeck, PvPBattleOpponentModel opponent, string boardId, double matchingTimeSeconds) {
			Play = play;
			ReadyType = readyType;
			IsHost = isHost;
			OwnDeck = ownDeck;
			OpponentDeck = opponentDeck;
			Opponent = opponent;
			BoardId = boardId;
			MatchingTimeSeconds = matchingTimeSeconds;
		}

		public PvPPlayConnection Play { get; private set; }
		public bool IsHost { get; private set; }
		public CardDeckModel OwnDeck { get; private set; }
		public CardDeckModel OpponentDeck { get; private set; }
		public PvPBattleOpponentModel Opponent { get; private set; }
		public string BoardId { get; private set; }
		public PvPReadyType ReadyType { get; private set; }
		public double MatchingTimeSeconds { get; private set; }

		public override string ToString () {
			// Reads Play, OwnDeck, OpponentDeck and Opponent directly, so all four must be
			// non-null when this is called.
			return string.Format (
				"[PvPReadyCompleteEventArgs: \nReadyType = {0}, \nPlay.RoomId = {1}, \nIsHost = {2}, \nOwnDeck.No = {3}, \nOpponentDeck.No = {4},\nOpponent.UserId = {5},\nBoarId = {6}, \nMatchingTimeSeconds = {7}]", 
				ReadyType, 
				Play.RoomId, 
				IsHost, 
				OwnDeck.No, 
				OpponentDeck.No,
				Opponent.UserId,
				BoardId,
				MatchingTimeSeconds
			);
		}
	}

	/// <summary>
	/// RoomId and OpponentId are captured when the API error is reported, after the routines have
	/// been stopped.
	/// </summary>
	public class PvPReadyAPIErrorEventArgs : EventArgs {
		public PvPReadyAPIErrorEventArgs (string roomId, string opponentId, APIError apiError) {
			RoomId = roomId;
			OpponentId = opponentId;
			APIError = apiError;
		}

		public string RoomId { get; private set; }

		public string OpponentId { get; private set; }

		public APIError APIError { get; private set; }

		public override string ToString () {
			return string.Format ("[PvPReadyAPIErrorEventArgs: \nRoomId = {0}, OpponentId = {1}, APIError = {2}]", RoomId, OpponentId, APIError);
		}
	}

	/// <summary>
	/// Message is the display text passed to OnActionError; this event is raised only when that
	/// text is non-null.
	/// </summary>
	public class PvPReadyActionErrorEventArgs : EventArgs {
		public PvPReadyActionErrorEventArgs (PvPReadyStatus status, string message) {
			Status = status;
			Message = message;
		}

		public PvPReadyStatus Status { get; private set; }

		public string Message { get; private set; }
	}
}
