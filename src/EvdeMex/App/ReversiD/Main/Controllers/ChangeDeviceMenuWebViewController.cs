/*
 * Drives the device-change menu page, where JavaScript messages from the page start passcode
 * issuing, SNS linking or SNS unlinking. Each flow hides the web view while native alerts and API
 * calls run. After an error or a cancel it shows the web view again; otherwise it ends by
 * reloading the page. Passcode issuing and SNS linking share one completion path: it applies the
 * server's tutorial status and shows each result message in turn before Reload. The SNS callbacks
 * check IsDestroy because the controller may already be torn down when a network reply arrives.
 */
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers {
	public class ChangeDeviceMenuWebViewController : WebViewController {

		private static Dictionary<string, int> gus = null;

		public ChangeDeviceMenuWebViewController(DisplayObjectContainer container, string url, System.Action<System.Object> closeCallback = null) : base(container, url, closeCallback) {
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			base.Appear (animated, destinationContent, navigationOptions);
		} // func

		public override void Disappear(bool animated) {
			base.Disappear(animated);
		} // func

		public override void Destroy() {
			base.Destroy();
		} // func

		/// <summary>
		/// Maps each page message to its flow; any other message is ignored, and null is returned
		/// in every case.
		/// </summary>
		protected override string DelegateJSCallback(string callFrom, string message, Dictionary<string, string> messageParams) {
			switch (message) {
				// パスコード発行
				case "changeDevicePublishPasscord":
				RetrievePasscode();
				break;
				
				// Facebook 連携
				case "changeDeviceConnectFacebook":
				StartSNSLink(SNSType.FACEBOOK);
				break;
				
				// Twitter 連携
				case "changeDeviceConnectTwitter":
				StartSNSLink(SNSType.TWITTER);
				break;
				
				// LINE 連携
				case "changeDeviceConnectLine":
				StartSNSLink(SNSType.LINE);
				break;

				// Facebook 連携解除
				case "changeDeviceDisconnectFacebook":
				ConfirmSNSUnlink(SNSType.FACEBOOK);
				break;
				
				// Twitter 連携解除
				case "changeDeviceDisconnectTwitter":
				ConfirmSNSUnlink(SNSType.TWITTER);
				break;
				
				// LINE 連携解除
				case "changeDeviceDisconnectLine":
				ConfirmSNSUnlink(SNSType.LINE);
				break;
			}

			return null;
		} // func


		private void RetrievePasscode() {
			// ui
			WebViewHidden = true;
			// The stage stays locked while the passcode request is in flight, and both callbacks
			// unlock it before showing their alert.
			LockStage();

			PasscodeAPI api = new PasscodeAPI(UserManager.Instance.Session);

			api.RegisterCallback((AppAPI sender, ImmutableDeviceLinkModel result) => {
				UnlockStage();

				// The passcode alert hands the result to CompleteSNSLink only when the user closes
				// it, so the page is not reloaded before then.
				AlertsFactory.CreateDisplayPasscode(mContainer_mc.stage, result.UserId, result.Passcode, result.PasscodeExpire, (IAlert alert, int index) => {
					CompleteSNSLink(result);
				});
			}, (AppAPI sender, APIError apiError) => {
				// error
				UnlockStage();

				AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (IAlert alert, int index) => {
					// Only the error path shows the web view again here; on success the flow
					// continues through CompleteSNSLink instead.
					WebViewHidden = false;
				}, "關閉");
			});

			api.Send();
		} // func


		// SNS 連携開始
		private void StartSNSLink(SNSType snsType, bool loginAfterLogout = false, bool forceUpdate = false) {
			// ui
			WebViewHidden = true;
			ShowIndicator();

			// The callback gets a result and an error, and a null apiError means the link
			// succeeded.
			SNSLinkHelper.Link(snsType, loginAfterLogout, forceUpdate, (result, apiError) => {
				// この FC が廃棄されていたら無視
				if (IsDestroy) {
					return;
				}

				// The UI work is deferred through a zero-delay coroutine, so destruction is
				// checked again inside it; the controller can be destroyed between the callback
				// and the coroutine step.
				UnityUtils.StartCoroutine(UnityUtils.DelayedAction(0.0f, () => {
					// この FC が廃棄されていたら無視
					if (IsDestroy) {
						return;
					}
					// ui
					HideIndicator();
					if (apiError == null) {
						SuccessSNSLink(snsType, result);
					} else {
						ErrorSNSLink(snsType, apiError);
					}
				}));
			});
		} // func

		private void SuccessSNSLink(SNSType type, ImmutableDeviceLinkModel result) {
			// 連携完了アラートを表示
			AlertsFactory.CreateSNSLinkCompleted(mContainer_mc.stage, type, (IAlert alert, int index) => {
				CompleteSNSLink(result);
			});
		} // func

		/// <summary>
		/// Reached after the link-completed or passcode alert is closed, so the tutorial status is
		/// applied before any result message is shown.
		/// </summary>
		private void CompleteSNSLink(ImmutableDeviceLinkModel result) {
			// チュートリアルステータスの更新
			UserManager.Instance.ChangeTutorialStatus(result.TutorialStatus);

			List<ResultMessageModel> messages = result.ResultMessageList.GetMessageList(Common.Essentials.ResultMessageType.SNS_LINK);
			UnityUtils.StartCoroutine(CheckResultMessageList(messages));
		} // func

		/// <summary>
		/// 連携報酬などのアラート表示を順に処理します.
		/// </summary>
		/// <returns>The result message list.</returns>
		/// <param name="messages">Messages.</param>
		private IEnumerator CheckResultMessageList(List<ResultMessageModel> messages) {
			// A null or empty list goes straight to Reload.
			if(messages != null && messages.Count > 0) {
				foreach(ResultMessageModel message in messages) {
					// waiting is declared inside the loop, so each alert's callback clears only
					// its own flag. The coroutine yields one frame at a time until that happens.
					// With two messages, the second alert opens only after the first is closed,
					// and Reload runs after both.
					bool waiting	= true;

					Alert.Create(mContainer_mc.stage, message.Title, message.Text, (IAlert alert, int index) => {
						waiting		= false;
					}, "關閉", "sfx_sys005");

					while(waiting) {
						yield return null;
					}
				}
			}

			Reload();
		} // func

		/// <summary>
		/// The error alert's close callback hides the indicator and shows the web view again,
		/// putting the page back where the user started.
		/// </summary>
		private void FailureSNSLink(APIError apiError) {
			// ui
			AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (IAlert alert, int index) => {
				// ui
				HideIndicator();
				WebViewHidden = false;
			}, "關閉");
		} // func

		private void ErrorSNSLink(SNSType type, APIError apiError) {
			FailureSNSLink(apiError);
		} // func


		/// <summary>
		/// Confirms the unlink.
		/// </summary>
		/// <param name="snsType">Sns type.</param>
		private void ConfirmSNSUnlink(SNSType snsType) {
			// ui
			WebViewHidden = true;

			// The web view stays hidden while the confirmation is open; a positive choice starts
			// the unlink, any other choice shows the page again.
			AlertsFactory.CreateConfirmSNSUnlink(mContainer_mc.stage, snsType, (alert, index) => {
				if (alert.IsSelectPositive) {
					StartSNSUnlink(snsType);
				} else {
					// ui
					WebViewHidden = false;
				}
			});
		} // func

		// SNS 連携解除開始
		private void StartSNSUnlink(SNSType snsType) {
			// ui
			WebViewHidden = true;
			ShowIndicator();

			// Unlike the link flow, the result is handled directly in this callback, with a single
			// destruction check.
			SNSLinkHelper.Unlink(snsType, (apiError) => {
				// この FC が廃棄されていたら無視
				if (IsDestroy) {
					return;
				}

				// ui
				HideIndicator();

				// エラーがなければ成功
				if (apiError == null) {
					SuccessSNSUnlink(snsType);
				} else {
					FailureSNSUnlink(apiError);
				}
			});
		} // func

		private void SuccessSNSUnlink(SNSType snsType) {
			// 連携解除完了アラートを表示
			AlertsFactory.CreateSNSUnlinkCompleted(mContainer_mc.stage, snsType, (IAlert alert, int index) => {
				// The page is reloaded only after the unlink-completed alert is closed.
				Reload();
			});
		} // func

		private void FailureSNSUnlink(APIError apiError) {
			// ui
			AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (IAlert alert, int index) => {
				// ui
				HideIndicator();
				WebViewHidden = false;
			}, "關閉");
		} // func

				
		
	} // class
	
} // namespace
