/*
 * Navigation bar that shows a friend item on its right by default, added while the base
 * constructor builds its children.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarMenu : NavigationBar
	{
		public NavigationBarMenu(Action<NavigationBar> selectedCallback) : base(selectedCallback)
		{
		}

		protected override void AddChildren()
		{
			base.AddChildren();
			base.SetRightItem(null, 12f);
		}

		protected override NavigationBarRightItem CreateDefaultRightBarItem()
		{
			return new NavigationBarRightItemFriend();
		}
	}
}
