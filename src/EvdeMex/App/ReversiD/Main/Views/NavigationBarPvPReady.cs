/*
 * Navigation bar that hides its back button on creation, which also locks the bar.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarPvPReady : NavigationBar
	{
		public NavigationBarPvPReady(Action<NavigationBar> selectedCallback) : base(selectedCallback)
		{
			base.HiddenBackButton = true;
		}
	}
}
