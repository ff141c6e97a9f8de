using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// Shown while the connection to the matched opponent is made: the countdown, the cancel
	/// button and hints.
	/// </summary>
	public class ConnectingView : SearchMatchingView
	{
		public ConnectingView(Action timeoutCallback, Action cancelCallback)
			: base("ConnectingView", timeoutCallback, cancelCallback)
		{
		}
	}
}
