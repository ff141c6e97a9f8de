/*
 * Navigation bar that shows a gold item on its right by default, added while the base constructor
 * builds its children.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarCardBox : NavigationBar
	{
		public NavigationBarCardBox(Action<NavigationBar> selectedCallback) : base(selectedCallback)
		{
		}

		protected override void AddChildren()
		{
			base.AddChildren();
			base.SetRightItem(null, 12f);
		}

		protected override NavigationBarRightItem CreateDefaultRightBarItem()
		{
			return new NavigationBarRightItemGold();
		}
	}
}
