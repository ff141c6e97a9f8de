/*
 * Shows only a detail icon and runs the given callback when it is tapped.
 */
using System;
using EvdeMex.App.ReversiD.Assets;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarRightItemDetail : NavigationBarRightItem
	{
		public NavigationBarRightItemDetail(Action callback)
		{
			AddAsset();
			AddIcon(LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Detail"));
			// AddIcon hides the icon and no Text is set here, so the icon is shown directly.
			mIcon_mc.visible = true;
			mIcon_mc.x = -(mIcon_mc.width - 16);
			mIcon_mc.y = -20;
			// Called after the icon is placed, because the hit area is sized from the icon's x and
			// width.
			AddButton(callback);
		}
	}
}
