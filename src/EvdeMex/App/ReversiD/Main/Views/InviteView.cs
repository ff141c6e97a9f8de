using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// Shown while the invited player is waited for: the countdown, the cancel button and hints.
	/// </summary>
	public class InviteView : SearchMatchingView
	{
		public InviteView(Action timeoutCallback, Action cancelCallback)
			: base("InviteView", timeoutCallback, cancelCallback)
		{
		}
	}
}
