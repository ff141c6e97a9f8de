/*
 * UserManager is a lazily created singleton that holds the current session and the logged-in user
 * model, applies server results (rewards, purchases, tutorial and Lilia progress, stamina, cards)
 * to that model and raises events so listeners can refresh. Many methods send an API and change
 * state only inside its success or failure callback, so their effects arrive asynchronously. The
 * constructor subscribes to static AppAPI events, which lets session expiry, token expiry,
 * first-play changes and live-server status be handled here without callers asking. User data
 * fetched by RetrieveUserData replaces the whole model and rebuilds the stamina recovery timer.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Main.Notifications;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Models {
	public sealed class UserManager : AppModel {
		/// <summary>
		/// Created on first access to Instance, with no locking.
		/// </summary>
		private static UserManager mInstance;

		/// <summary>
		/// Replaced as a whole by RetrieveUserData; every other method changes it in place.
		/// </summary>
		private LoginUserModel mUser;

		/// <summary>
		/// Null before user data is retrieved, whenever stamina is full, and after a VC item
		/// changes stamina.
		/// </summary>
		private StaminaRecoveryTimer mStaminaRecoveryTimer;

		/// <summary>
		/// Because the constructor runs once per instance and only one instance is made through
		/// Instance, the static AppAPI handlers are registered once.
		/// </summary>
		private UserManager() {
			Session = new ImmutableSessionModel();
			mUser = new LoginUserModel();
			RegisterAPIEvents();
		}

		public static UserManager Instance => mInstance ?? (mInstance = new UserManager());

		public ILoginUser User => mUser;
		public ImmutableSessionModel Session { get; private set; }
		/// <summary>
		/// A session model whose Session string is null or empty counts as invalid.
		/// </summary>
		public bool HaveValidSession => Session != null && !string.IsNullOrEmpty(Session.Session);
		/// <summary>
		/// Returns 0 when no recovery timer is running.
		/// </summary>
		public double NextStaminaRecoveryTime => mStaminaRecoveryTimer == null ? 0 : mStaminaRecoveryTimer.NextRecoveryTime;
		public bool OperatingPushEnabled { get; private set; }

		/// <summary>
		/// Each event starts with an empty handler, so raising it with no subscribers needs no null
		/// check.
		/// </summary>
		public event EventHandler<ChangeFirstPlayStatusEventArgs> ChangeFirstPlayStatusEvent = (sender, e) => { };
		public event EventHandler<ChangeTutorialStatusEventArgs> ChangeTutorialStatusEvent = (sender, e) => { };
		public event EventHandler<SessionUpdateEventArgs> SessionUpdateEvent = (sender, e) => { };
		public event EventHandler<LiveStatusEventArgs> LiveStatusEvent = (sender, e) => { };
		public event EventHandler<UserDataUpdateEventArgs> UpdateUserDataEvent = (sender, e) => { };

		/// <summary>
		/// Besides storing the session, seeds the push flag from login and points UserPrefs and
		/// both caches at the session's user id.
		/// </summary>
		public void InitWithSession([NotNull]ImmutableSessionModel session) {
			Session = session;
			OperatingPushEnabled = Session.OperatingPushEnabledAtLogin;
			UserPrefs.UserId = Session.UserId;
			APICardCache.InitWithUserId(Session.UserId);
			UserCache.InitWithUserId(Session.UserId);
		}

		/// <summary>
		/// Only the flag changes; RegisterLocalNotifications reads it later.
		/// </summary>
		public void ChangeOperatingPushEnabled(bool newValue) {
			OperatingPushEnabled = newValue;
		}

		/// <summary>
		/// Null is ignored but an empty string is applied; the event carries the model's status
		/// after the change.
		/// </summary>
		public void ChangeTutorialStatus(string newTutorialStatus) {
			if (newTutorialStatus == null) {
				return;
			}

			mUser.ChangeTutorialStatus(newTutorialStatus);
			ChangeTutorialStatusEvent(this, new ChangeTutorialStatusEventArgs(mUser.TutorialStatus));
		}

		/// <summary>
		/// On success the caller's callback runs before the event; on failure the event carries the
		/// APIError instead of a status.
		/// </summary>
		public void ProgressTutorialStatus(TutorialStatusBit bit, string newStatus = "1", Action<ImmutableTutorialProgressModel> success = null, Action<APIError> failure = null) {
			var api = new TutorialProgressAPI(Session);
			api.RegisterCallback((sender, progress) => {
				mUser.ChangeTutorialStatus(progress.TutorialStatus);
				if (success != null) {
					success(progress);
				}

				ChangeTutorialStatusEvent(this, new ChangeTutorialStatusEventArgs(mUser.TutorialStatus));
			}, (sender, apiError) => {
				if (failure != null) {
					failure(apiError);
				}

				ChangeTutorialStatusEvent(this, new ChangeTutorialStatusEventArgs(apiError));
			});
			api.Send(bit, newStatus);
		}

		public void ProgressLiliaStatus(LiliaStatusBit bit, string newStatus, Action<ImmutableLiliaProgressModel> success = null, Action<APIError> failure = null) {
			var api = new LiliaProgressAPI(Session);
			// ChangeLiliaStatus raises the update event itself for a non-empty status, then the
			// event is raised again here before success runs.
			api.RegisterCallback((sender, progress) => {
				ChangeLiliaStatus(progress.LiliaStatus);
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
				if (success != null) {
					success(progress);
				}
			}, (sender, apiError) => {
				if (failure != null) {
					failure(apiError);
				}
			});
			api.Send(bit, newStatus);
		}

		/// <summary>
		/// Unlike ChangeTutorialStatus, an empty string is ignored here as well as null.
		/// </summary>
		public void ChangeLiliaStatus(string newStatus) {
			if (string.IsNullOrEmpty(newStatus)) {
				return;
			}

			mUser.ChangeLiliaStatus(newStatus);
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		/// <summary>
		/// A non-null bonus raises the update event without changing mUser.
		/// </summary>
		public void MergeLoginBonus(ImmutableLoginBonusModel bonus) {
			if (bonus == null) {
				return;
			}
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		public void MergeResultMessageList(ResultMessageListModel list) {
			if (list == null) {
				return;
			}

			if (list.CupResult != null) {
				mUser.ChangeCupTitleId(list.CupResult.CupTitleId);
			}

			var classMatchResult = list.ClassMatchLastSeasonResult;
			if (classMatchResult != null) {
				// Changes stamina values on the model; the recovery timer is left as it is.
				mUser.ChangeStamina(classMatchResult.CurrStamina, classMatchResult.MaxStamina, classMatchResult.RecoverySpeed, classMatchResult.FirstRecoveryTime);
			}
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		public void ChangeClassMatchStatus(ImmutableClassMatchStatusModel newStatus) {
			if (newStatus == null) {
				return;
			}

			mUser.ChangeClassMatchStatus(newStatus);
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		public void ChangeCupTitleId(CupTitleId newId) {
			// An unchanged id returns early, so no event is raised.
			if (mUser.CupTitleId == newId) {
				return;
			}

			mUser.ChangeCupTitleId(newId);
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		public void ChangeCurrentFriend(int currentFriend) {
			mUser.ChangeCurrentFrined(currentFriend);
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		public void ChangeCurrentNormalCard(int currentCard) {
			mUser.ChangeCurrentNormalCard(currentCard);
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		public void ChangeCurrentReinforceCard(int currentCard) {
			mUser.ChangeCurrentReinforceCard(currentCard);
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		/// <summary>
		/// Each reward field that is present sets the model to its After value; pass boardCastEvent
		/// false when the caller raises one combined event itself.
		/// </summary>
		public void MergeDistRewards(ImmutableDistRewardsModel rewards, bool boardCastEvent = true) {
			if (rewards == null) {
				return;
			}

			// 上位レコードから反映
			if (rewards.Gold != null) {
				mUser.ChangeGold(rewards.Gold.After);
			}

			if (rewards.ReverseCoin != null) {
				mUser.ChangeReverseCoin(rewards.ReverseCoin.After);
			}

			if (rewards.CurrentNormalCard != null) {
				mUser.ChangeCurrentNormalCard(rewards.CurrentNormalCard.After);
			}

			if (rewards.CurrentReinforceCard != null) {
				mUser.ChangeCurrentReinforceCard(rewards.CurrentReinforceCard.After);
			}

			if (rewards.VC != null) {
				mUser.ChangeVC(rewards.VC.After);
			}

			if (rewards.BattleCoin != null) {
				mUser.ChangeBattleCoin(rewards.BattleCoin.After);
			}

			// 名前はTOPINFOの情報を直接使用するので、そのままではTOPINFO更新前の情報をキャッシュしてしまうので、クリアしておく.
			if (rewards.OthellotoTicket != null) {
				// Clears the cached "TOP_INFO" response whenever the rewards include a ticket.
				APICacheTable.Unset("TOP_INFO");
			}

			if (boardCastEvent) {
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
			}
		}

		public void ChangeUsername(string newName) {
			// Instance.Session is the same object as Session, since this is the singleton.
			var api = new ChangeNameAPI(Instance.Session);
			api.RegisterCallback((sender, name) => {
				// Stores the name returned by the server, not the one sent; failure raises the
				// event with the error.
				mUser.ChangeUsername(name);
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
			}, (sender, apiError) => {
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(apiError));
			});
			api.Send(newName);
		}

		public void ChangeUserComment(string newComment) {
			var api = new ChangeCommentAPI(Instance.Session);
			api.RegisterCallback((sender, name) => {
				// Stores the comment that was sent, not the callback's value.
				mUser.ChangeUserComment(newComment);
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
			}, (sender, apiError) => {
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(apiError));
			});
			api.Send(newComment);
		}

		public void ChangePvPBattleNo(string battleNo) {
			// No event is raised for this change.
			mUser.ChangePvPBattleNo(battleNo);
		}

		public void ChangeVC(int vc) {
			mUser.ChangeVC(vc);
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		/// <summary>
		/// Order: VC, tutorial status with its own event, box slot, then rewards merged silently,
		/// so a VC inside DistRewards overrides syncData.VC; one update event carrying syncData
		/// ends the sync.
		/// </summary>
		public void SyncPurchaseResult(ImmutablePurchaseSyncModel syncData) {
			if (syncData == null) {
				return;
			}
			mUser.ChangeVC(syncData.VC);
			if (syncData.TutorialStatus != null) {
				mUser.ChangeTutorialStatus(syncData.TutorialStatus);
				ChangeTutorialStatusEvent(this, new ChangeTutorialStatusEventArgs(mUser.TutorialStatus));
			}

			if (syncData.MaxBoxSlot != null) {
				mUser.ChangeMaxBoxSlot(syncData.MaxBoxSlot.After);
			}

			MergeDistRewards(syncData.DistRewards, false);

			var eventArgs = new UserDataUpdateEventArgs(false);
			eventArgs.PurchaseSyncData = syncData;
			UpdateUserDataEvent(this, eventArgs);
		}

		public void UpdateEvolutionResult(long newGold) {
			mUser.ChangeGold(newGold);
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		public void UpdatePowerUpResult(ImmutablePowerUpResultModel result) {
			// result and result.Gold are dereferenced unchecked, so a null throws
			// NullReferenceException.
			mUser.ChangeGold(result.Gold.After);
			if (result.CurrentNormalCard != null) {
				mUser.ChangeCurrentNormalCard(result.CurrentNormalCard.After);
			}

			if (result.CurrentReinforceCard != null) {
				mUser.ChangeCurrentReinforceCard(result.CurrentReinforceCard.After);
			}

			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		public void UpdateGachaResult(ImmutableGachaResultModel result) {
			// result must be non-null; MergeDistRewards raises the update event by default.
			MergeDistRewards(result.DistRewards);
		}

		public void UseVCItem(VCItemId itemId, Action<ImmutableVCResultModel, APIError> callback) {
			var api = new VCItemAPI(Session, itemId);
			api.RegisterCallback((sender, result) => {
				if (result.MaxBoxSlot != null) {
					mUser.ChangeMaxBoxSlot(result.MaxBoxSlot.After);
				}

				if (result.Stamina != null) {
					// The old timer is dropped and no new one is started, so
					// NextStaminaRecoveryTime reads 0 afterwards.
					DestroyStaminaRecoveryTimer();
					mUser.ChangeStamina(result.Stamina.After);
				}

				if (result.VC != null) {
					mUser.ChangeVC(result.VC.After);
				}

				// The caller's callback runs before the update event; on failure no event is
				// raised.
				callback(result, null);
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
			}, (sender, apiError) => {
				callback(null, apiError);
			});
			api.Send();
		}

		public void ReadRemindSNSLink() {
			mUser.ChangeRemindSNSLink(false);
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		public void ReadNews() {
			// The flag guard means the check API is sent only while news is unread; the local flag
			// is cleared at once, without waiting for the response.
			if (!mUser.Summary.NewsUpdate) {
				return;
			}

			var api = new NewsCheckAPI(Session);
			api.Send();

			mUser.ReadNews();
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		public void ReadReversiChannel() {
			// Same pattern as ReadNews, for the reversi channel flag.
			if (!mUser.Summary.ReversiChannelUpdate) {
				return;
			}

			var api = new ReversiCHCheckAPI(Session);
			api.Send();

			mUser.ReadReversiChannel();
			UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
		}

		public void ChangeHelper(ImmutableCardModel card) {
			if (card == null) {
				return;
			}

			// The event is raised only when the model reports that the helper actually changed.
			if (mUser.SetHelperCard(card)) {
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
			}
		}

		public void RemoveHelperIfExists(string uqId) {
			if (uqId == null) {
				return;
			}

			if (mUser.RemoveHelperCardIfExist(uqId)) {
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
			}
		}

		public void ChangeFavorites(List<ImmutableCardModel> cards) {
			if (cards == null) {
				return;
			}

			if (mUser.SetFavorites(cards)) {
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
			}
		}

		public void UpdateCardIfRequired(ImmutableCardModel card) {
			if (card == null) {
				return;
			}

			var updated = mUser.UpdateCardIfRequired(card);
			if (updated) {
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
			}
		}

		public void RetrieveUserData(Action<APIError> retrieveCallback = null, bool ignoreAppEvent = false) {
			var api = new GetUserDataAPI(Session, ignoreAppEvent);
			api.RegisterCallback((sender, user) => {
				// mUser is set in the constructor and never nulled, so changeUser in practice
				// means the server returned a different user uq id.
				var changeUser = mUser == null || (mUser != null && mUser.UserUqId != user.UserUqId);
				if (!changeUser) {
					// ユーザー情報更新時にのみ呼び出す状態を変更しない値を処理
					if (mUser.RemindSNSLink) {
						user.ChangeRemindSNSLink(true);
					}
				}
				mUser = user;
				// Rebuilt from the new model's stamina values, replacing any running timer.
				CreateStaminaRecoveryTimer();
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(changeUser));
				if (retrieveCallback != null) {
					retrieveCallback(null);
				}
			}, (sender, apiError) => {
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(apiError));
				if (retrieveCallback != null) {
					retrieveCallback(apiError);
				}
			});
			api.Send();
		}

		/// <summary>
		/// On failure it retries every 5000 ms without limit until a session is obtained.
		/// </summary>
		public void RetrieveNewSession(AppAPI retryAPI = null, Action callback = null) {
			var api = new SessionAPI();
			api.RegisterCallback((sender, newSession) => {
				// Compared before Session is replaced, so listeners learn whether the live server
				// moved.
				var changeLive = Session.LiveServer != newSession.LiveServer;
				Session = newSession;
				SessionUpdateEvent(this, new SessionUpdateEventArgs(Session, changeLive));
				if (retryAPI != null) {
					// Lets an API that failed on an expired session be sent again with the new
					// one.
					retryAPI.SendWithNewSession(Session);
				}
				if (callback != null) {
					callback();
				}
			}, (sender, apiError) => {
				Timer.SetTimeout(5000, () => {
					RetrieveNewSession(retryAPI, callback);
				}, "RetryNewSession");
			});
			// The request uses the old session's UUID and Salt.
			api.Send(Session.UUID, Session.Salt, PushNotificationManager.RetrievedPushToken, false);
		}

		public void RegisterLocalNotifications() {
			if (!OperatingPushEnabled) {
				return;
			}

			// Unregistering first prevents duplicate notifications when this is called repeatedly.
			LocalNotificationHelper.UnregisterAll();
			LocalNotificationHelper.RegisterIfRequiredAll();
		}

		public void UnregisterLocalNotifications() {
			LocalNotificationHelper.UnregisterAll();
		}

		void ChangeUserFirstPlayStatus(FirstPlayStatus status) {
			// An unchanged status is ignored, so listeners only see real transitions.
			if (status == mUser.FirstPlayStatus) {
				return;
			}

			mUser.ChangeFirstPlayStatus(status);
			ChangeFirstPlayStatusEvent(this, new ChangeFirstPlayStatusEventArgs(status));
		}

		void RegisterAPIEvents() {
			// AppAPI events are static, so these handlers keep this singleton referenced.
			AppAPI.FirstPlayStatusEvent += (s, args) => {
				ChangeUserFirstPlayStatus(args.FirstPlayStatus);
			};
			AppAPI.SessionExpiredEvent += (s, args) => {
				RetrieveNewSession(args.API);
			};
			AppAPI.SakashoTokenExpiredEvent += (s, args) => {
				// 初回起動時を考慮する.(ここに到着するまでにsessionが取得できている場合はtokenの更新をしなくて良さそう)
				if (Session.Session == null) {
					Timer.SetTimeout(5000, () => {
						args.API.Resend();
					}, args.API.ToString());
				} else {
					UpdateSakashowPlayerToken(args.API);
				}
			};
			AppAPI.LiveStatusEvent += (s, args) => {
				// During maintenance the current live server is reported as is; otherwise a fresh
				// one is fetched first.
				if (args.IsLiveMaintenance) {
					LiveStatusEvent(this, new LiveStatusEventArgs(AppAPI.IsLiveMaintenance, Session.LiveServer));
				} else {
					RetrieveLiveServer();
				}
			};
		}

		void UpdateSakashowPlayerToken(AppAPI api) {
			// Retries every 5000 ms until the token update succeeds, then resends the API with the
			// current session.
			UpdateSakashoTokenHelper.Update(apiError => {
				if (apiError == null) {
					api.SendWithNewSession(Session);
				} else {
					Timer.SetTimeout(5000, () => {
						UpdateSakashowPlayerToken(api);
					}, "UpdateSakashowPlayerToken");
				}
			});
		}

		void RetrieveLiveServer() {
			var api = new PvPBattleLiveAPI(Session);
			api.RegisterCallback((sender, liveServer) => {
				// Builds a new session model from the old one plus the live server, as sessions
				// are immutable.
				Session = new ImmutableSessionModel(Session, liveServer);
				LiveStatusEvent(this, new LiveStatusEventArgs(AppAPI.IsLiveMaintenance, Session.LiveServer));
			}, (sender, apiError) => {
				// ignored.
			});
			api.Send();
		}

		void CreateStaminaRecoveryTimer() {
			DestroyStaminaRecoveryTimer();
			// No timer is created while stamina is full.
			if (mUser.IsMaxStamina) {
				return;
			}

			mStaminaRecoveryTimer = new StaminaRecoveryTimer(mUser.MaxStamina, mUser.FirstRecoveryTime, mUser.RecoverySpeed, recoveryStamina => {
				// Example: current 8, max 10, recovered 3 gives 11, clamped to 10; the timer is
				// destroyed and stamina set to 10.
				var newStamina = mUser.CurrentStamina + recoveryStamina;
				var isMax = newStamina >= mUser.MaxStamina;
				if (isMax) {
					newStamina = mUser.MaxStamina;
				}

				if (isMax) {
					DestroyStaminaRecoveryTimer();
				}

				mUser.ChangeStamina(newStamina);
				UpdateUserDataEvent(this, new UserDataUpdateEventArgs(false));
			});
		}

		/// <summary>
		/// Safe to call when no timer exists; clears the field so NextStaminaRecoveryTime returns
		/// 0.
		/// </summary>
		void DestroyStaminaRecoveryTimer() {
			if (mStaminaRecoveryTimer != null) {
				mStaminaRecoveryTimer.Destroy();
				mStaminaRecoveryTimer = null;
			}
		}
	}
}
