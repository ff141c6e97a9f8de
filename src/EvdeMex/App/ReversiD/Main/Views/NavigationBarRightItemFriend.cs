/*
 * Shows the user's friend count against the friend limit and refreshes it on every user data
 * update.
 */
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Events;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarRightItemFriend : NavigationBarRightItem
	{
		public NavigationBarRightItemFriend()
		{
			AddAsset();
			AddIcon(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "NavigationBarFriend"));
			AddBitmapFontDisplay(NumberStyle.SILVER100);
			// Sets the first value and reveals the icon through the Text setter.
			OnUpdateUserData(null, null);
		}

		protected override void OnUpdateUserData(object sneder, UserDataUpdateEventArgs args)
		{			
			// Shown as current/max; e.g. 12 friends out of 50 reads "12/50".
			Text = "" + UserManager.Instance.User.CurrentFriend + "/" + UserManager.Instance.User.MaxFriend;
		}
	}
}
