using System;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main
{
	/// <summary>
	/// The Main scene's state as the screens ask it (locks, alerts, modals, the PvP ready process),
	/// and the jumps to a tab and a screen.
	/// </summary>
	public static class MainSceneHelper
	{
		public static bool InitedRootController
		{
			get { return MainScene.Instance != null && MainScene.Instance.RootController != null && MainScene.Instance.RootController.TabBarController != null; }
		}

		public static MainTabBarController TabBarController
		{
			get { return InitedRootController ? MainScene.Instance.RootController.TabBarController : null; }
		}

		public static bool ExistedAlert { get { return Alert.IsActive; } }

		public static bool ExistedWebView { get { return WebViewController.Existed; } }

		public static bool LockedFrontStage
		{
			get { return MainScene.Instance != null && ApplicationUtils.LockedStage(CameraHelper.Front2DStage); }
		}

		public static bool LockedTabBar
		{
			get { return TabBarController != null && TabBarController.TabBar.Locked; }
		}

		public static bool PresentedModalLayer
		{
			get { return MainScene.Instance != null && CameraHelper.ModalLayer.numChildren > 0; }
		}

		public static bool RunningReadyProccess
		{
			get { return InitedRootController && MainScene.Instance.PvPReadyNavigation.RunningReadyProccess; }
		}

		/// <summary>
		/// True while a tap should not start anything: the scene is going, the front stage is
		/// locked or an alert is up.
		/// </summary>
		public static bool Busy
		{
			get { return !InitedRootController || MainScene.Instance.IsDestroyState || LockedFrontStage || ExistedAlert; }
		}

		public static void SelectTab(TabContent tabContent, Content content = Content.UNKNOWN, INavigationOptions options = null)
		{
			if (TabBarController == null) {
				return;
			}
			TabBarController.Select(tabContent, content, options);
		}

		/// <summary>
		/// Content is declared tab by tab: the battle tab's screens, then the card box's, the
		/// gacha's, the shop's and the menu's.
		/// </summary>
		public static void JumpToTabContent(Content content)
		{
			if (content == Content.UNKNOWN) {
				return;
			}
			SelectTab(TabContentOf(content), content);
		}

		/// <summary>
		/// A link names a Content ("GIFTBOX", "gacha_top?id=1"); a web address opens in the
		/// browser.
		/// </summary>
		public static void JumpToTabContent(string link)
		{
			if (string.IsNullOrEmpty(link)) {
				return;
			}
			if (link.StartsWith("http://") || link.StartsWith("https://")) {
				Application.OpenURL(link);
				return;
			}
			Content content;
			var name = link.Split('?')[0];
			if (Enum.TryParse(name, true, out content)) {
				JumpToTabContent(content);
			}
		}

		public static void JumpToContent(Stage stage, string page)
		{
			JumpToTabContent(page);
		}

		private static TabContent TabContentOf(Content content)
		{
			if (content < Content.CARD_BOX_TOP) { return TabContent.PVP_BATTLE; }
			if (content < Content.GACHA_TOP) { return TabContent.CARD_BOX; }
			if (content < Content.SHOP_TOP) { return TabContent.GACHA; }
			if (content < Content.MENU_TOP) { return TabContent.SHOP; }
			return TabContent.MENU;
		}
	}
}
