/*
 * Maps a Content value to a web view controller and its start URL. Most pages are plain
 * WebViewControllers pointed at a URL from StaticData. News, problem report and the two
 * device-change pages get subclasses that handle page messages or load their URL themselves.
 * ModalWebViewController passes its Dismiss as the callback, so every controller made for it
 * closes through that. Content values not listed in the switch return null.
 */
using EvdeMex.App.ReversiD.Main.Events;
using pumpkin.display;
using System;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public static class WebViewFactory
	{
		public static WebViewController Create(DisplayObjectContainer container, Content content, Action<System.Object> dismissCallback)
		{
			// Stays null when the switch reaches its default case.
			WebViewController retTemp = null;

			switch (content)
			{
				// The problem-report controller comes back without PvPBattleNo; the caller has to
				// assign it before the page reports.
				case Content.WEBVIEW_PROBLEM_REPORT:
					retTemp = CreateProblemReport(container, dismissCallback);
					break;

				case Content.WEBVIEW_LAW:
					retTemp = CreateLaw(container, dismissCallback);
					break;

				case Content.WEBVIEW_PURCHASE_LAW:
					retTemp = CreatePurchaseLaw(container, dismissCallback);
					break;

				case Content.WEBVIEW_ABOUT_CLASSMATCH:
					retTemp = CreateAboutClassMatch(container, dismissCallback);
					break;

				case Content.WEBVIEW_ABOUT_PVP_INCENTIVE:
					retTemp = CreateAboutFriendBattle(container, dismissCallback);
					break;

				// Rule and terms both open RuleURL, so the two Content values show the same page.
				case Content.WEBVIEW_RULE:
				case Content.WEBVIEW_TERMS:
					retTemp = CreateTerms(container, dismissCallback);
					break;

				// No URL is chosen here; NewsWebViewController fetches it when shown.
				case Content.WEBVIEW_NEWS:
					retTemp = CreateNews(container, dismissCallback);
					break;

				// Gacha detail starts with a null URL; a caller such as ModalWebViewController
				// assigns WebViewURL when it was given one.
				case Content.WEBVIEW_GACHA_DETAIL:
					retTemp = CreateGachaDetail(container, dismissCallback);
					break;

				case Content.WEBVIEW_HELP:
					retTemp = CreateHelp(container, dismissCallback);
					break;

				case Content.WEBVIEW_INTRODUCE_CAMPAIGN:
					retTemp = CreateFriendIntroduce(container, dismissCallback);
					break;

				case Content.WEBVIEW_PRIVACY_POLICY:
					retTemp = CreatePrivacyPolicy(container, dismissCallback);
					break;

				case Content.WEBVIEW_COPYRIGHTS:
					retTemp = CreateCopyrights(container, dismissCallback);
					break;

				// Title and menu use subclasses because their pages send messages that need native
				// handling.
				case Content.WEBVIEW_CHANGE_DEVICE_TITLE:
					retTemp = CreateChangeDeviceTitle(container, dismissCallback);
					break;

				case Content.WEBVIEW_CHANGE_DEVICE_MENU:
					retTemp = CreateChangeDeviceMenu(container, dismissCallback);
					break;

				// Both alert contents yield plain WebViewControllers and differ only in URL,
				// chosen by the flag passed to CreateChangeDeviceAlert.
				case Content.WEBVIEW_CHANGE_DEVICE_ALERT:
					retTemp = CreateChangeDeviceAlert(container, true, dismissCallback);
					break;

				case Content.WEBVIEW_CHANGE_DEVICE_ALERT_NO_BACK_BUTTON:
					retTemp = CreateChangeDeviceAlert(container, false, dismissCallback);
					break;

				// The cast selects the private string overload; the URL stays null, as for gacha
				// detail.
				case Content.WEBVIEW:
					retTemp = Create(container, (string)null, dismissCallback);
					break;


				default:
					break;
			}

			return retTemp;
		}
	
		// --

		private static WebViewController Create(DisplayObjectContainer container_mc, string url, Action<System.Object> closeCallback) {
			// Shared by every plain page, and the URL is passed through unchanged, null included.
			return new WebViewController(container_mc, url, closeCallback);
		}
		
		private static WebViewController CreateLaw(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return Create(container_mc, StaticData.Instance.LawURL, closeCallback);
		}

		private static WebViewController CreatePurchaseLaw(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return Create(container_mc, StaticData.Instance.PurchaseLawURL, closeCallback);
		}

		private static WebViewController CreateAboutClassMatch(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return Create(container_mc, StaticData.Instance.ClassMatchURL, closeCallback);
		}
		
		private static WebViewController CreateAboutFriendBattle(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return Create(container_mc, StaticData.Instance.TrainingMatchIncentiveURL, closeCallback);
		}

		private static WebViewController CreateTerms(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return Create(container_mc, StaticData.Instance.RuleURL, closeCallback);
		}
		
		private static WebViewController CreateNews(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return new NewsWebViewController(container_mc, closeCallback);
		}

		private static WebViewController CreateProblemReport(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return new ProblemReportWebViewController(container_mc, StaticData.Instance.ProblemReportURL, closeCallback);
		}
		
		private static WebViewController CreateGachaDetail(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return Create(container_mc, null, closeCallback);
		}
		
		private static WebViewController CreateHelp(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return Create(container_mc, StaticData.Instance.HelpURL, closeCallback);
		}

		private static WebViewController CreatePrivacyPolicy(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return Create(container_mc, StaticData.Instance.PrivacyPolicyURL, closeCallback);
		}

		private static WebViewController CreateCopyrights(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return Create(container_mc, StaticData.Instance.CopyrightsURL, closeCallback);
		}
		
		private static WebViewController CreateFriendIntroduce(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return Create(container_mc, StaticData.Instance.FriendIncentiveURL, closeCallback);
		}

		private static WebViewController CreateChangeDeviceTitle(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return new ChangeDeviceTitleWebViewController(container_mc, StaticData.Instance.ChangeDeviceTitleURL, closeCallback);
		}

		private static WebViewController CreateChangeDeviceMenu(DisplayObjectContainer container_mc, Action<System.Object> closeCallback) {
			return new ChangeDeviceMenuWebViewController(container_mc, StaticData.Instance.ChangeDeviceMenuURL, closeCallback);
		}

		private static WebViewController CreateChangeDeviceAlert(DisplayObjectContainer container_mc, bool requiredBackButton, Action<System.Object> closeCallback) {
			// true picks ChangeDeviceAlertURL, so WEBVIEW_CHANGE_DEVICE_ALERT gets that page;
			// false picks ChangeDeviceAlertURL_NoBackButton for the no-back-button content.
			string url = requiredBackButton ? StaticData.Instance.ChangeDeviceAlertURL : StaticData.Instance.ChangeDeviceAlertURL_NoBackButton;
			return Create(container_mc, url, closeCallback);
		}

	}

}
