/*
 * Shows the user's reverse coin count beside a small coin icon and refreshes it on every user data
 * update.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarRightItemReverseCoin : NavigationBarRightItem
	{
		public NavigationBarRightItemReverseCoin()
		{
			AddAsset();
			AddIcon(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "ReverseCoin_S"));
			AddBitmapFontDisplay(NumberStyle.EMERALD100);
			// Sets the starting value; the Text setter also shows and places the icon.
			OnUpdateUserData(null, null);
		}

		protected override void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args)
		{			
			Text = "" + UserManager.Instance.User.ReverseCoin;
		}
	}
}
