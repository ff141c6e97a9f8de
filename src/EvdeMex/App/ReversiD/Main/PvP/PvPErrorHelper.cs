/*
 * Turns PvP server error strings into PvPReadyStatus values and decides, for each setup stage,
 * what to do next. It either reruns the stage's coroutine after a delay, first fetches a new user
 * session and then reruns, or reports the failure to the player. Status, RetryCount and the
 * running retry routine are shared by all stages. RetryCount rises on every attempt and returns to
 * zero only in Reset, so at most ten retries happen between resets. Each Retry* entry point
 * returns the started coroutine, or null when nothing was started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.PvP
{

	public class PvPErrorHelper
	{
		/// <summary>
		/// The limit covers retries across all stages together, not each stage separately.
		/// </summary>
		private const int MAX_RETRY = 10;
		private Routine mRetryRoutine = null;
		private PvPReadyPlayer mPlayer = null;

		public PvPReadyStatus Status { get; private set; }
		public int RetryCount { get; private set; }

		public bool IsMaxRetry { get { return RetryCount >= MAX_RETRY; } }
		public bool RequiredRetry { get { return !this.IsMaxRetry; } }

		public PvPErrorHelper (PvPReadyPlayer player)
		{
			mPlayer = player;
		}

		public void Destroy ()
		{
			Stop ();
			mPlayer = null;
		}

		public void Reset ()
		{
			RetryCount = 0;
			Stop ();
		}

		// ---------- Retry
		public Coroutine Retry (IEnumerator retry, float delay = 3)
		{
			// Stop cancels any retry already scheduled and also sets Status back to UNKNOWN. After
			// this call, Status no longer shows the error that caused the retry.
			Stop ();
			if (IsMaxRetry) {
				return null;
			}
			RetryCount += 1;
			mRetryRoutine = Routine.Serial (Routine.Wait (delay), retry);
			return UnityUtils.StartCoroutine (mRetryRoutine);
		}

		public Coroutine RetryAuthLive (string error)
		{
			if (error == null) {
				return null;
			}

			// ToStatus must run first, because each branch below reads Status.
			this.ToStatus (error);

			// リトライ可能回数を超えたらアウト
			if (IsMaxRetry) {
				return this.OnActionError ();
			}

			// ローカルのセッションを削除
			if (IsSessionInvalid) {
				// INVALID_SESSIONDATA is both an invalid session and a session error, so the local
				// live session is dropped and then retried with a new session.
				mPlayer.LeaveLive ();
			}

			// 切れたら通信からやり直し

			if (IsSocketError) {
				return Retry (mPlayer.WaitAuthLiveAsGuest ());
			}

			// セッションが切れたら新しいセッションをもらってやり直し
			if (IsSessionError) {
				return RetryNewSession (mPlayer.WaitAuthLiveAsGuest ());
			}

			return this.OnActionError ();
		}

		public Coroutine RetryAuthPlay (string error)
		{
			if (error == null) {
				return null;
			}

			this.ToStatus (error);

			string displayMessage = null;
			// Only the host gets a message; guests are reported with a null message.
			if (mPlayer.IsHost) {
				displayMessage = "無法送出邀請。";
			}

			// リトライ可能回数を超えたらアウト
			if (IsMaxRetry) {
				return this.OnActionError (displayMessage);
			}

			// ローカルのセッションを削除
			if (IsSessionInvalid) {
				mPlayer.LeavePlay ();
			}

			// 切れたら通信からやり直し
			if (IsSocketError) {
				return Retry (mPlayer.WaitAuthPlay ());
			}

			// セッションが切れたら新しいセッションをもらってやり直し
			if (IsSessionError) {
				return RetryNewSession (mPlayer.WaitAuthPlay ());
			}

			return this.OnActionError (displayMessage);
		}

		public Coroutine RetryCreateRoomAsHost (string error)
		{
			if (error == null) {
				return null;
			}

			this.ToStatus (error);

			string displayMessage = "無法邀請。\n";

			// リトライ可能回数を超えたらアウト
			if (IsMaxRetry) {
				return this.OnActionError (displayMessage + "建立對戰房間失敗。");
			}

			// These specific statuses are handled before the session check. So
			// PLAY_AUTH_INVALID_SESSIONDATA reports an error here instead of fetching a new
			// session, even though RequiredNewSession lists it.
			switch (this.Status) {
			case PvPReadyStatus.ERRORS_PLAY_CREATEERROR:
			case PvPReadyStatus.SOCKET_ERROR:
				return Retry (mPlayer.WaitCreateRoomAsHost ());
			case PvPReadyStatus.ERRORS_PLAY_OFFLINE_RIVAL:
				return this.OnActionError (displayMessage + "對手已經下線。");
			case PvPReadyStatus.ERRORS_PLAY_INVALID_RIVAL:
				return this.OnActionError (displayMessage + "對手的使用者ＩＤ不正確。");
			case PvPReadyStatus.ERRORS_PLAY_AUTH_INVALID_SESSIONDATA:
				return this.OnActionError (displayMessage + "建立對戰房間失敗。");
			}

			// セッションが切れたら新しいセッションをもらってやり直し
			if (IsSessionError) {
				return RetryNewSession (mPlayer.WaitCreateRoomAsHost ());
			}

			return this.OnActionError (displayMessage + "建立對戰房間失敗。");
		}

		public Coroutine RetryEnterRoomAsGuest (string error)
		{
			if (error == null) {
				return null;
			}

			this.ToStatus (error);

			// リトライ可能回数を超えたらアウト
			if (IsMaxRetry) {
				return this.OnActionError ();
			}

			// For guests, only a missing memory id leads to a retry, with a new session; other
			// listed errors are reported at once.
			switch (this.Status) {
			case PvPReadyStatus.ERRORS_PLAY_INVALID_ROOMID: // 部屋が存在しない
			case PvPReadyStatus.ERRORS_PLAY_CLOSED_ROOM: // 部屋が閉じている
			case PvPReadyStatus.ERRORS_PLAY_OVERCOUNT_ROOM: // 部屋の人数が超過している
			case PvPReadyStatus.ERRORS_PLAY_AUTH_INVALID_SESSIONDATA: // セッション切れ
			case PvPReadyStatus.SOCKET_ERROR: // 通信エラー
				return this.OnActionError ();
			case PvPReadyStatus.ERRORS_PLAY_ALREADYENTER_ROOM:
				// 入っているのでリトライ要らない。成功扱い。
				this.Status = PvPReadyStatus.OK;
				break;
			case PvPReadyStatus.ERRORS_PLAY_AUTH_NOMEMID: // メモリＩＤがすでに存在しない
				return this.RetryNewSession (mPlayer.WaitEnterRoomAsGuest ());
			}

			return this.OnActionError ();
		}

		public bool IsSocketError { get { return Status == PvPReadyStatus.SOCKET_ERROR; } }

		public bool IsSessionInvalid {
			get {
				return Status == PvPReadyStatus.ERRORS_LIVE_AUTH_INVALID_SESSIONDATA || Status == PvPReadyStatus.ERRORS_PLAY_AUTH_INVALID_SESSIONDATA;
			}
		}

		public bool IsSuccess { get { return Status == PvPReadyStatus.OK; } }

		public bool IsSessionError {
			get{ return RequiredNewSession (Status); }
		}

		public bool RequiredNewSession (PvPReadyStatus status)
		{

			return status == PvPReadyStatus.ERRORS_LIVE_AUTH_NOMEMID || 
			status == PvPReadyStatus.ERRORS_LIVE_AUTH_NODATA_SESSION ||
			status == PvPReadyStatus.ERRORS_PLAY_AUTH_NOMEMID ||
			status == PvPReadyStatus.ERRORS_PLAY_AUTH_NODATA_SESSION ||
			status == PvPReadyStatus.ERRORS_LIVE_AUTH_INVALID_SESSIONDATA ||
			status == PvPReadyStatus.ERRORS_PLAY_AUTH_INVALID_SESSIONDATA;
		}

		public PvPReadyStatus ToStatus (string message)
		{
			Stop ();
			if (message == null) {
				Status = PvPReadyStatus.UNKNOWN;
				return Status;
			}

			// Server codes are mapped onto enum names, e.g. "errors.play.closed_room" becomes
			// "ERRORS_PLAY_CLOSED_ROOM". SOCKET_ERROR is passed as the fallback for text that
			// names no status.
			message = message.Replace (".", "_").ToUpper ();
			var status = AppModel.ParseEnum<PvPReadyStatus> (message, PvPReadyStatus.SOCKET_ERROR);
			Status = status;
			return this.Status;
		}

		private void Stop ()
		{
			if (mRetryRoutine != null) {
				mRetryRoutine.Stop ();
			}
			mRetryRoutine = null;
			Status = PvPReadyStatus.UNKNOWN;
		}

		private IEnumerator RetrieveNewSession ()
		{
			var waiting = true;
			UserManager.Instance.RetrieveNewSession (null, () => {
				waiting = false;
			});
			// Yields one frame at a time until the callback passed as the second argument runs.
			while (waiting) {
				yield return null;
			}
		}

		private Coroutine RetryNewSession (IEnumerator retry, float delay = 2)
		{
			Stop ();
			if (IsMaxRetry) {
				return null;
			}
			RetryCount += 1;
			// The delay, session refresh and stage rerun run one after another, so the rerun
			// always uses the refreshed session.
			mRetryRoutine = Routine.Serial (Routine.Wait (delay), this.RetrieveNewSession (), retry);
			return UnityUtils.StartCoroutine (mRetryRoutine);
		}

		private Coroutine OnActionError (string displayMessage = null)
		{
			// After Destroy clears mPlayer, errors are no longer reported.
			if (mPlayer == null) {
				return null;
			}
			// The network hint is added only when there is a message to extend and the error is a
			// socket error.
			if (displayMessage != null && this.IsSocketError) {
				displayMessage += "\n請確認網路連線狀態。";
			}
			mPlayer.OnActionError (this.Status, displayMessage);
			// Always null, so callers that end in an error return no coroutine to wait on.
			return null;
		}
	}
}
