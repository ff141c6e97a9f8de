/*
 * Base for PvP opponent-search screens. While visible, it keeps the device awake and sends the
 * hardware back key to CancelSearch. On Disappear or Destroy it stops the connecting timer,
 * removes the search view, cancels or destroys the search helper and restores the sleep setting.
 * When a search times out, TimeoutSearch leaves the matching ticket and cancels the helper. If a
 * connection is already pending, it waits up to 15 seconds before failing the ready with TIMEOUT;
 * otherwise it passes results to PushOpponentListIfRequired. For auto-matching types with an
 * opponent, that method invites the first one directly; in every other case it pushes an opponent
 * list screen.
 */
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using pumpkin;
using pumpkin.display;
using UnityEngine;
using Zenject;

namespace EvdeMex.App.ReversiD.Main.Controllers {
    public abstract class AbstractSearchViewController : AbstractPvPReadyViewController {
        /// <summary>
        /// Seconds TimeoutSearch waits for a pending opponent connection before FailReady is called
        /// with TIMEOUT.
        /// </summary>
        const int CONNECTING_TIMEOUT_SECONDS = 15;

        protected PvPSearchOpponentAPIHelper mSearchHelper;

        protected int mTimeOutSeconds;

        /// <summary>
        /// Set by a guest accept, an NPC battle start or a successful automatic invite, so
        /// TimeoutSearch waits for the connection instead of listing opponents.
        /// </summary>
        private bool mIsConnectingOpponent;

        /// <summary>
        /// Handle of the running connecting-timeout coroutine, or null when none runs, kept so it
        /// can be stopped before a restart or on teardown.
        /// </summary>
        private Routine2 mConnectingTimeoutTask;

        public AbstractSearchViewController(DisplayObjectContainer container) : base(container) {
            mSearchHelper = new PvPSearchOpponentAPIHelper();
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
            base.Appear(animated, destinationContent, navigationOptions);

            HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);

            // Keeps the device awake during the search; Disappear and Destroy put back the system
            // setting.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        public override void Disappear(bool animated) {
            StopConnectingTimeoutTask();
            RemoveSearchView();
            // Disappear only cancels the helper so the screen can appear again, while Destroy
            // releases it through DestroyHelper.
            mSearchHelper.Cancel();

            HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);

            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            base.Disappear(animated);
        }

        public override void Destroy() {
            StopConnectingTimeoutTask();
            RemoveSearchView();
            DestroyHelper();

            HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);

            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            base.Destroy();
        }

        /// <summary>
        /// Marks a connection as pending and stops the running search, so a later TimeoutSearch
        /// starts the connecting timeout rather than pushing a list.
        /// </summary>
        public void AcceptInviteAsGuest() {
            mIsConnectingOpponent = true;
            if (mSearchHelper != null) {
                mSearchHelper.Cancel();
            }
        }

        /// <summary>
        /// The base only removes an existing view, so overrides that call it first never stack two
        /// search views.
        /// </summary>
        protected virtual void AddSearchView() {
            RemoveSearchView();
        }

        protected virtual void RemoveSearchView() {}

        protected void LeaveMatchingTicket() {
            if (mSearchHelper == null) return;
            mSearchHelper.LeaveTicket(ReadyType);
        }

        protected void TimeoutSearch() {
            LeaveMatchingTicket();
            if (mSearchHelper != null) {
                mSearchHelper.Cancel();
            }

            // A pending connection gets a 15-second grace period; otherwise the screen moves on
            // with a null opponent list.
            if (mIsConnectingOpponent) {
                StartConnectingTimeoutTask();
            } else {
                PushOpponentListIfRequired(ReadyType, null);
            }

        }

        protected virtual void CancelSearch() {
            CancelReady();
        }

        /// <summary>
        /// Unlocks the scene and closes the ready before showing the error alert; closeCallback,
        /// when given, runs as the alert closes.
        /// </summary>
        protected void OnSearchAPIError(APIError apiError, System.Action closeCallback = null) {
            MainScene.Instance.Unlock();

            CloseReady(false);
            AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (index, alert) => {
                if (closeCallback != null) {
                    closeCallback();
                }
            }, "關閉");
        }

        /// <summary>
        /// A null opponent yields an empty list, which PushOpponentListIfRequired treats as having
        /// no invite player.
        /// </summary>
        protected PvPBattleOpponentListModel ConvertOpponentList(PvPBattleOpponentModel opponent) {
            var opponents = new List<PvPBattleOpponentModel>();
            if (opponent != null) {
                opponents.Add(opponent);
            }
            return new PvPBattleOpponentListModel(opponents);
        }

        protected void PushOpponentListIfRequired(PvPReadyType readyType, PvPBattleOpponentListModel opponents, string reservedTicket = null) {
            // Auto-matching types leave their matching ticket before either branch runs.
            bool isMatchingType = PvPReadyHelper.IsAutoMatchingReadyType(readyType);
            if (isMatchingType) {
                LeaveMatchingTicket();
            }

            // Example: an auto-matching type with two opponents invites only opponents[0]; a null
            // or empty list, or a non-matching type, pushes the list screen with reservedTicket.
            bool existsInvitePlayer = opponents != null && opponents.Count != 0;
            if (isMatchingType && existsInvitePlayer) {
                StartInviteAutomatically(opponents[0]);
            } else {
                PushOpponentList(readyType, opponents, reservedTicket);
            }
        }

        /// <summary>
        /// The ticket must be left before the helper is cleared, because LeaveMatchingTicket
        /// returns early once mSearchHelper is null.
        /// </summary>
        private void DestroyHelper() {
            LeaveMatchingTicket();
            if (mSearchHelper != null) {
                mSearchHelper.Destroy();
            }
            mSearchHelper = null;
        }

        void OnHardKeyBackEvent(object sender, HardKeyBackEventArgs args){
            // The back key cancels only when BackablePvPReadyNavigation allows it at that moment.
            if (HardKeyBackable.BackablePvPReadyNavigation()) {
                CancelSearch();
            }
        }

        private void PushOpponentList(PvPReadyType readyType, PvPBattleOpponentListModel opponents, string reservedTicket = null) {
            var listCtrl = new PvPOpponentListViewController(mContainer_mc, readyType, opponents, reservedTicket);
            NavigationController.PushViewController(listCtrl, Content.UNKNOWN);
        }

        private void StartInviteAutomatically(PvPBattleOpponentModel opponent) {
            // An NPC opponent always counts as connecting. For a player, the result of Invite
            // decides, and a failed invite shows an alert and cancels the ready.
            if (opponent.IsNPC) {
                mIsConnectingOpponent = true;
                Ready.BattleToNPC(ReadyType, opponent, GetBoaradId());
            } else {
                mIsConnectingOpponent = Ready.Invite(ReadyType, opponent, GetBoaradId(), null);
                if (!mIsConnectingOpponent) {
                    Alert.Create(CameraHelper.AlertLayer, "戰鬥邀請", "無法進入戰鬥準備，請稍後再試", (alert, index) => {
                    }, "關閉", "sfx_sys005");
                    CancelReady();
                }
            }
        }

        private void StartConnectingTimeoutTask() {
            // Stopping first leaves at most one timer running; after 15 seconds it fails the ready
            // unless Disappear or Destroy stopped it.
            StopConnectingTimeoutTask();
            mConnectingTimeoutTask = Routine2.Serial(
                Routine2.Wait(CONNECTING_TIMEOUT_SECONDS),
                Routine2.Func(() => {
                    FailReady(PvPFailureReason.TIMEOUT);
                })
            );
            UnityUtils.StartCoroutine(mConnectingTimeoutTask);
        }

        private void StopConnectingTimeoutTask() {
            if (mConnectingTimeoutTask != null) {
                UnityUtils.StopCoroutine(mConnectingTimeoutTask);
                mConnectingTimeoutTask = null;
            }
        }

    }
}
