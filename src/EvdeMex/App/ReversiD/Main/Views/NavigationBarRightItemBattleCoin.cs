/*
 * Shows the user's battle coin count beside a circular coin icon and refreshes it whenever user
 * data updates.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarRightItemBattleCoin : NavigationBarRightItem
	{
		public NavigationBarRightItemBattleCoin()
		{
			AddAsset();
			AddIcon(IconFactory.BattleCoin_Circle());
			AddBitmapFontDisplay(NumberStyle.BATTLE_COIN100);
			// Sets the first value; the Text setter also shows and places the icon.
			OnUpdateUserData(null, null);
		}

		protected override void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args)
		{			
			Text = "" + UserManager.Instance.User.BattleCoin;
		}
	}
}
