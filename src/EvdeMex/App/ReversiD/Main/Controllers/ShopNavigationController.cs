/*
 * Navigation controller for the shop tab, with a shop-specific navigation bar. It starts the home
 * BGM when constructed and turns on the back hard key on appear. Destroy unloads all materials
 * before the base teardown.
 */
using System;

using pumpkin.display;

using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class ShopNavigationController : AppNavigationController
	{
		public ShopNavigationController(DisplayObjectContainer container, MainTabBarController tabBarController)
			: base(container, tabBarController, true)
		{
			AudioUtils.PlayBGM(ApplicationUtils.GetHomeBGM());
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			EnabledBackHardKey(true);

			// The top shop page is pushed only when the stack is empty, so later appears keep the
			// existing stack; the destination content and options are passed through.
			if (IsEmptyViewController)
			{
				PushViewController(new ShopTopViewController(ContentView), destinationContent, navigationOptions);
			}
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			MaterialManager.UnloadAllMaterials();
			base.Destroy();
		}

		protected override NavigationBar CreateNavigationBar(Action<NavigationBar> callback)
		{
			var navigationBar = new NavigationBarShop(callback);
			return navigationBar;
		}
	}
}
