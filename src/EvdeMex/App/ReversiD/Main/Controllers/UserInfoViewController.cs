/*
 * Runs the player info and settings screen. On appear it locks the scene, builds the view with
 * callbacks for name, comment, balance, ID copy and toggles, fills in profile fields, then
 * unlocks. Toggles write the device setting, adjust audio muting where relevant, and redraw every
 * toggle from the stored values. The operating push toggle is asynchronous: it locks the scene and
 * waits for a PushNotificationManager event to unlock and redraw. The event subscription is tied
 * to the view's lifetime.
 */
using System;
using System.Collections;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Notifications;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class UserInfoViewController : AppViewController
	{
		/// <summary>
		/// True only between a push toggle made on this screen and its result event, so the handler
		/// releases only the lock this screen took.
		/// </summary>
		private bool mChangingPushNotificationEnabled = false;

		private UserInfoView mUserInfoView_mc;

		public UserInfoViewController(DisplayObjectContainer container) : base(container)
		{
			Content = Content.USER_INFO;
			Title = "玩家情報 設定";
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			MainScene.Instance.Lock(false);
			RunAppearTask(
				AddUserInfoView(),
				SetUserInfo(),
				Routine.Func(() => MainScene.Instance.Unlock())
			);
		}

		public override void Disappear(bool animated) 
		{
			base.Disappear(animated);
			RemoveUserInfoView();
		}

		public override void Destroy()
		{
			RemoveUserInfoView();
			base.Destroy();
		}

		private IEnumerator AddUserInfoView()
		{
			// Removing first also unsubscribes, so the handler below is attached only once even
			// when the view is rebuilt.
			RemoveUserInfoView();
			PushNotificationManager.OperatingPushNotificationEnabledEvent += OnOperatingPushNotificationChanged;
			mUserInfoView_mc = new UserInfoView(() =>
			{
				PresentUsernameAlert();
			}, () =>
			{
				PresentUserCommentAlert();
			}, () =>
			{
				ShowStarPieceInfoAlert();
			}, () =>
			{
				CopyUserUqId();
			}, (setting, isOn) =>
			{
				// Settings not listed in this switch are ignored.
				switch (setting)
				{
					case UserSetting.OPERATING_PUSH_NOTIFICATION:	SwitchOperatingPushNotification(isOn); break;
					case UserSetting.BATTLE:    					SwitchBattleNotification(isOn); break;
					case UserSetting.BATTLE_EFFECT: 				SwitchBattleEffect(isOn); break;
					case UserSetting.BGM:							SwitchBGM(isOn); break;
					case UserSetting.SE:							SwitchSE(isOn); break;
					case UserSetting.VOICE:							SwitchVOICE(isOn); break;
					case UserSetting.VIBRATION:						SwitchViberation(isOn); break;
					case UserSetting.STAMP:							SwitchStamp(isOn); break;
				}
			});
			mView_mc.addChild(mUserInfoView_mc);
			// Sets the toggles' initial states from stored values before the profile fields are
			// filled.
			UpdateSettings();
			yield return null;
		}

		/// <summary>
		/// Must run after AddUserInfoView, because it writes into mUserInfoView_mc.
		/// </summary>
		private IEnumerator SetUserInfo()
		{
			mUserInfoView_mc.SetUserId(UserManager.Instance.User.DisplayUserUqId);
			mUserInfoView_mc.SetUsername(UserManager.Instance.User.Username);
			mUserInfoView_mc.SetComment(UserManager.Instance.User.UserComment);
			mUserInfoView_mc.SetBattleWonCount(UserManager.Instance.User.BattleWonCount);
			mUserInfoView_mc.SetLoginCount(UserManager.Instance.User.LoginCount);
			yield return null;
		}

		private void RemoveUserInfoView()
		{
			// Unsubscribing runs even when no view exists. Removing a handler that is not attached
			// leaves the event unchanged.
			PushNotificationManager.OperatingPushNotificationEnabledEvent -= OnOperatingPushNotificationChanged;
			if (null != mUserInfoView_mc)
			{
				mUserInfoView_mc.Destroy();
				mView_mc.removeChild(mUserInfoView_mc);
				mUserInfoView_mc = null;
			}
		}

		private void PresentUsernameAlert()
		{
			InputUsernameController.Create(CameraHelper.AlertLayer, (changed, newUsername) =>
			{
				// The shown name is set to newUsername whether or not the changed flag is set.
				mUserInfoView_mc.SetUsername(newUsername);
			});
		}

		private void PresentUserCommentAlert()
        {
            // Texts are hidden while the comment input opens and shown again 0.1 seconds later by
            // the coroutine below.
            mUserInfoView_mc.HiddenTexts = true;
            InputUserCommentController controller = null;
            controller = new InputUserCommentController(CameraHelper.AlertLayer, (newComment) =>
			{
				mUserInfoView_mc.SetComment(newComment);
                // The captured variable lets the input controller destroy itself once a comment
                // comes back.
                controller.Destroy();
                controller = null;
			});
			controller.Appear(true);
            UnityUtils.StartCoroutine(Routine.Serial(
				Routine.Wait(0.1f),
				Routine.Func(() =>
				{
					mUserInfoView_mc.HiddenTexts = false;
				})
			));
        }

		private void CopyUserUqId()
		{
			// Copies UserUqId, while the screen shows DisplayUserUqId.
			ClipboardPlugin.Copy(UserManager.Instance.User.UserUqId);
			AlertsFactory.CreateClipboardCopy(CameraHelper.AlertLayer, (alert, index) =>
			{
			});
		}

		private void ShowStarPieceInfoAlert()
		{
			MainScene.Instance.Lock(true);
			var api = new VCBalanceAPI(UserManager.Instance.Session);
			// The callback supplies the paid and free balances separately, and both go to the info
			// alert.
			api.RegisterCallback((sender, paid, free) =>
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateStarPieceInfo(CameraHelper.AlertLayer, paid, free, null);
			}, (sender, APIError) =>
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, APIError, null, "關閉");
			});
			api.Send();
		}

		private void SwitchOperatingPushNotification(bool operatingPushEnabled)
		{
			// The flag is set before the update call, so a result event raised during that call is
			// still matched to this toggle.
			mChangingPushNotificationEnabled = true;
			MainScene.Instance.Lock(true);
			// Toggles are not redrawn here; the redraw waits for
			// OnOperatingPushNotificationChanged.
			PushNotificationManager.UpdatePushNotificationEnabled(operatingPushEnabled);
		}

		private void SwitchBattleNotification(bool enabled)
		{
			// The setting is stored and redrawn first, then the PvP connection follows the new
			// value.
			DeviceSetting.EnabledPvPBattleNotification = enabled;
            UpdateSettings();
			if (enabled)
			{
				ConnectPvP();
			}
			else
			{
				DisconnectPvP();
			}
		}

		private void SwitchBattleEffect(bool enabled)
		{
			DeviceSetting.EnabledBattleEffect = enabled;
			UpdateSettings();
		}

		private void SwitchBGM(bool enabled)
		{
			DeviceSetting.EnabledBGM = enabled;
			// Mute is the inverse of the toggle: enabled false mutes the BGM.
			AudioUtils.MuteBGM(!enabled);
			UpdateSettings();
		}

		private void SwitchSE(bool enabled)
		{
			DeviceSetting.EnabledSE = enabled;
			AudioUtils.MuteSE(!enabled);
			UpdateSettings();
		}

		private void SwitchVOICE(bool enabled)
		{
			DeviceSetting.EnabledVOICE = enabled;
			AudioUtils.MuteVOICE(!enabled);
			UpdateSettings();
		}

		private void SwitchViberation(bool enabled)
		{
			DeviceSetting.EnabledVibration = enabled;
			UpdateSettings();
		}

		private void SwitchStamp(bool enabled)
		{
			DeviceSetting.EnabledStamp = enabled;
            UpdateSettings();
        }

        private void UpdateSettings()
		{
            // The push state comes from UserManager and the rest from DeviceSetting. All eight are
            // passed in a fixed order that matches the view's parameters.
            mUserInfoView_mc.SetSettings(UserManager.Instance.OperatingPushEnabled, DeviceSetting.EnabledPvPBattleNotification, DeviceSetting.EnabledBattleEffect, DeviceSetting.EnabledBGM, DeviceSetting.EnabledSE, DeviceSetting.EnabledVOICE, DeviceSetting.EnabledVibration, DeviceSetting.EnabledStamp);
        }

        private void OnOperatingPushNotificationChanged(object sender, EnabledNotificationEventArgs args)
        {
            // Events not caused by this screen's toggle skip the unlock, so they cannot release
            // someone else's lock.
            if (mChangingPushNotificationEnabled)
            {
                MainScene.Instance.Unlock();
                mChangingPushNotificationEnabled = false;
            }
            // An error is shown, but the settings are still redrawn, so the toggle returns to
            // whatever UserManager reports.
            if (null != args.ErrorMessage)
			{
				Alert.Create(CameraHelper.AlertLayer, "通知設定", args.ErrorMessage, (alert, index) =>
				{
				}, "關閉", "sfx_sys005");
			}
            UpdateSettings();
        }
	}
}
