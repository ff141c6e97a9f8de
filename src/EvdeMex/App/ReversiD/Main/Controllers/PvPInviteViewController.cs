/*
 * Invite screen for a chosen opponent. On Appear it registers the back key, keeps the device awake
 * and sends the invite with the board id and PvP group. Success shows a view with a countdown and
 * hints, while a null opponent or a failed invite shows an alert whose close cancels the ready.
 * When the countdown ends it calls TimeoutReady, and the view's cancel or the back key call
 * CancelReady. Disappear and Destroy remove the view, unregister the back key and restore the
 * sleep setting.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers {
    public class PvPInviteViewController : AbstractPvPReadyViewController {
        public const int TIMEOUT_SECONDS_INVITE = 30;

        private int mTimeoutSeconds;

        private InviteView mInviteView_mc;

        private PvPBattleOpponentModel mOpponent;

        public PvPInviteViewController(DisplayObjectContainer container, PvPReadyType readyType, PvPBattleOpponentModel opponent, int timeoutSeconds = TIMEOUT_SECONDS_INVITE) : base(container) {
            this.Content = Content.PVP_INVITE;
            Title = "對戰對手 邀請中";
            ReadyType = readyType;
            mOpponent = opponent;
            mTimeoutSeconds = timeoutSeconds;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
            base.Appear(animated, destinationContent, navigationOptions);

            HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);

            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // A null opponent stops here before any invite is sent, so no invite view is added.
            if (mOpponent == null) {
                ShowInvalidOpponentAlert();
                return;
            }
            bool result = Ready.Invite(ReadyType, mOpponent, GetBoaradId(), PvPGroup);
            if (result) {
                AddInviteView();
            } else {
                ShowInviteFailAlert();
            }
        }

        public override void Disappear(bool animated) {
            RemoveInviteView();

            HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);

            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            base.Disappear(animated);
        }

        public override void Destroy() {
            RemoveInviteView();

            HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);

            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            base.Destroy();
        }

        private void AddInviteView() {
            RemoveInviteView();
            mInviteView_mc = new InviteView(() => {
                TimeoutReady();
            }, () => {
                CancelReady();
            });
            mView_mc.addChild(mInviteView_mc);
            // The countdown length comes from the constructor, 30 seconds unless a caller passes
            // another value.
            mInviteView_mc.StartCountDown(mTimeoutSeconds);
            mInviteView_mc.StartHint(HintType.PVP, 604f);
        }

        private void RemoveInviteView() {
            // Destroys and detaches the view; AddInviteView calls this first, so at most one
            // invite view exists.
            if (mInviteView_mc != null) {
                mInviteView_mc.Destroy();
                mView_mc.removeChild(mInviteView_mc);
                mInviteView_mc = null;
            }
        }

        void OnHardKeyBackEvent(object sender, HardKeyBackEventArgs args){
            if (HardKeyBackable.BackablePvPReadyNavigation()) {
                CancelReady();
            }
        }

        private void ShowInviteFailAlert() {
            Alert.Create(mView_mc.stage, "戰鬥邀請",
                "無法開始戰鬥的準備，請稍後再試。", (alert, index) => {
                    CancelReady();
                }, "關閉",
                "sfx_sys005");
        }

        private void ShowInvalidOpponentAlert() {
            Alert.Create(mView_mc.stage, "戰鬥邀請", "找不到對戰對手，請稍後再試。", (alert, index) => {
                CancelReady();
            }, "關閉", "sfx_sys005");
        }
    }
}
