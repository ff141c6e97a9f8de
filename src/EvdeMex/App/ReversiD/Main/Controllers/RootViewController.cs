using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// Root of the Main scene's screens: once the swfs of the parts always shown (the tab bar, the
	/// profile header, numbers and icons) are loaded, the home tabs (MainTabBarController, opened
	/// on ApplicationSettings.StartedTabContent) on the UI layer, and the PvP ready navigation on
	/// its own layer above the modals.
	/// </summary>
	public class RootViewController : AppViewController
	{
		private Action mAppearedCallback;

		public PvPReadyNavigationController PvPReadyNavigationController { get; private set; }

		public TabContent SelectedTabContent
		{
			get { return (TabBarController == null) ? TabContent.UNKNOWN : TabBarController.SelectedTabContent; }
		}

		public RootViewController(DisplayObjectContainer container, Action appearedCallback)
			: base(container)
		{
			mAppearedCallback = appearedCallback;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			RunAppearTask(
				LoadSwfBundles(LinkageSWF.TAB_BAR, LinkageSWF.MAIN_ASSETS, LinkageSWF.MAIN_NUMBERS, LinkageSWF.MAIN_PIECE, LinkageSWF.COMMON_ICON, LinkageSWF.COMMON_NUMBER, LinkageSWF.COMMON_PARTICLES, LinkageSWF.PVP_READY, LinkageSWF.FRIEND),
				Routine.Func(() => {
					TabBarController = new MainTabBarController(mView_mc, ApplicationSettings.StartedTabContent);
					PvPReadyNavigationController = new PvPReadyNavigationController(CameraHelper.PvPReadyLayer, TabBarController);
					TabBarController.Appear(animated, destinationContent, navigationOptions);
					if (mAppearedCallback != null) {
						mAppearedCallback();
						mAppearedCallback = null;
					}
				}));
		}

		public override void Destroy()
		{
			mAppearedCallback = null;
			if (PvPReadyNavigationController != null) {
				PvPReadyNavigationController.Destroy();
				PvPReadyNavigationController = null;
			}
			if (TabBarController != null) {
				TabBarController.Destroy();
			}
			base.Destroy();
		}
	}
}
