using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.Bridge;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	/// <summary>
	/// Root of the Main scene's screens: the home tabs (MainTabBarController, opened on
	/// ApplicationSettings.StartedTabContent) on the UI layer, and the PvP ready navigation on its
	/// own layer above the modals.
	/// </summary>
	public class RootViewController : AppViewController
	{
		private Action mAppearedCallback;

		public PvPReadyNavigationController PvPReadyNavigationController { get; private set; }

		/// <summary>
		/// The tab shown by the tab bar.
		/// </summary>
		public TabContent SelectedTabContent
		{
			get { return TabBarController.SelectedTabContent; }
		}

		public RootViewController(DisplayObjectContainer container, Action appearedCallback)
			: base(container)
		{
			mAppearedCallback = appearedCallback;
			TabBarController = new MainTabBarController(mView_mc, ApplicationSettings.StartedTabContent);
			PvPReadyNavigationController = new PvPReadyNavigationController(CameraHelper.PvPReadyLayer, TabBarController);
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			// Back from a battle, the battle tab opens on the screen the battle set to return to,
			// told which area and stage were just played and whether the quest was won.
			if (destinationContent == Content.UNKNOWN && BattleNavigationHelper.ToMain != Content.UNKNOWN
				&& ApplicationSettings.StartedTabContent == TabContent.PVP_BATTLE)
			{
				destinationContent = BattleNavigationHelper.ToMain;
				BattleNavigationHelper.ToMain = Content.UNKNOWN;
				if (navigationOptions == null)
				{
					var options = new NavigationOptions();
					options.BattleAreaJustBefore = BattleNavigationHelper.BattleAreaJustBefore;
					options.BattleStageJustBefore = BattleNavigationHelper.BattleStageJustBefore;
					options.WasQuestWinJustBefore = MainBattleBridge.QuestResult == BattleResult.WIN;
					navigationOptions = options;
				}
			}

			base.Appear(animated, destinationContent, navigationOptions);
			TabBarController.Appear(animated, destinationContent, navigationOptions);
			if (mAppearedCallback != null) {
				mAppearedCallback();
				mAppearedCallback = null;
			}
		}

		public override void Destroy()
		{
			mAppearedCallback = null;
			PvPReadyNavigationController.Destroy();
			PvPReadyNavigationController = null;
			TabBarController.Destroy();
			base.Destroy();
		}
	}
}
