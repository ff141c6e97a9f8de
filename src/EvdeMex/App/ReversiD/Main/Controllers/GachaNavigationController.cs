/*
 * Hosts the gacha tab's navigation stack: it starts the gacha background music when constructed,
 * enables the hardware back key on Appear, and pushes GachaTopViewController as the root only when
 * the stack is empty. Destroy unloads every material before the base teardown.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class GachaNavigationController : AppNavigationController
	{
		public GachaNavigationController(pumpkin.display.DisplayObjectContainer container, MainTabBarController tabBarController) : base(container, tabBarController, true)
		{
			AudioUtils.PlayBGM("mus013");
		}

		public override void Appear (bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);

			// バックボタンで戻れる
			this.EnabledBackHardKey (true);

			// A controller that reappears with an existing stack keeps it and does not push a
			// second top screen.
			if (this.IsEmptyViewController) 
			{
				this.PushViewController(new GachaTopViewController(this.ContentView), destinationContent, navigationOptions);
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

		protected override NavigationBar CreateNavigationBar(System.Action<NavigationBar> callback)
		{
			// Supplies the gacha-specific navigation bar in place of the base class's default bar.
			return new NavigationBarGacha(callback);
		}
	}
}
