/*
 * Navigation bar that shows a star-piece label on its right by default, added while the base
 * constructor builds its children.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarPurchase : NavigationBar
	{
		public NavigationBarPurchase(Action<NavigationBar> selectedCallback) : base(selectedCallback)
		{
		}

		protected override void AddChildren()
		{
			base.AddChildren();
			base.SetRightItem(null, 12f);
		}

		protected override NavigationBarRightItem CreateDefaultRightBarItem()
		{
			return new NavigationBarRightLabelStarPiece();
		}
	}
}
