/*
 * Shows the user's gold beside a gold icon and refreshes it on every user data update.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarRightItemGold : NavigationBarRightItem
	{
		public NavigationBarRightItemGold()
		{
			AddAsset();
			AddIcon(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "NavigationBarGold"));
			AddBitmapFontDisplay(NumberStyle.GOLD100);
			// Sets the starting value; the Text setter also shows and places the icon.
			OnUpdateUserData(null, null);
		}

		protected override void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args)
		{			
			Text = "" + UserManager.Instance.User.Gold;
		}
	}
}
