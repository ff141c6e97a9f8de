/*
 * Builds the base navigation bar, then calls SetRightItem(null, 12F) once the base children exist.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarShop : NavigationBar
	{
		public NavigationBarShop(Action<NavigationBar> selectedCallback)
			: base(selectedCallback)
		{
		}

		protected override void AddChildren()
		{
			base.AddChildren();
			SetRightItem(null, 12F);
		}
	}
}
