/*
 * Navigation bar that adds nothing beyond passing the selection callback through.
 */
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBarPvPBattle : NavigationBar
	{
		public NavigationBarPvPBattle(Action<NavigationBar> selectedCallback) : base(selectedCallback)
		{
		}
	}
}
